/*
 * Records a reorder of actions on a page and replays it through FileManager.Instance.MoveAction.
 * Redo moves from the pre indexes to the target indexes, and Undo passes the same lists swapped. A
 * failure in either direction is logged rather than thrown back to the caller.
 */
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using System;
using System.Collections.Generic;


namespace EltaTix.UndoRedoOperations
{
    class UndoRedoActionMove : PriviZo.UndoRedo.UndoRedoOperation
    {
        private FileInstance file = null;
        private PageInstance page = null;

        private List<ActionData> listActions = null;

        private List<int> listPreIndexs = new List<int>();
        private List<int> listTargetIndexs = new List<int>();

        public UndoRedoActionMove(FileInstance file, PageInstance page, List<ActionData> listActions, List<int> listPreIndexs, List<int> listTargetIndexs)
        {
            this.file = file;
            this.page = page;
            this.listActions = listActions;

            // The index lists are copied with AddRange, so later changes to the caller's lists do
            // not alter this record. The action list itself is kept by reference.
            this.listPreIndexs.AddRange(listPreIndexs);
            this.listTargetIndexs.AddRange(listTargetIndexs);

        }

        public override void Redo()
        {
            // A null or empty action list makes both Redo and Undo do nothing.
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                try
                {
                    FileManager.Instance.MoveAction(file, page, listActions, listPreIndexs, listTargetIndexs);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e, "");
                }
            }
        }

        public override void Undo()
        {
            if (file != null && page != null && listActions != null && listActions.Count > 0)
            {
                try
                {
                    FileManager.Instance.MoveAction(file, page, listActions, listTargetIndexs, listPreIndexs);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e, "");
                }
            }
        }
    }
}
