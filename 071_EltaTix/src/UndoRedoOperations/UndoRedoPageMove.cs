/*
 * Records a move of pages within a file together with the before and after indices, and replays it
 * by asking FileManager to move the pages forward or back. Undo passes the two index lists in
 * swapped order, so a page recorded at index 2 and moved to 5 goes from 5 back to 2. After either
 * move, the page that was current when the operation was built becomes current again.
 */
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System.Collections.Generic;


namespace EltaTix.UndoRedoOperations
{
    class UndoRedoPageMove : UndoRedoOperation
    {
        FileInstance fileInstance = null;
        PageInstance currentPage = null;
        List<PageInstance> listPages = null;
        /// <summary>
        /// The constructor fills these with AddRange, so later changes to the caller's lists do not
        /// alter the recorded indices.
        /// </summary>
        List<int> listPreIndexs = new List<int>();

        List<int> listTargetIndexs = new List<int>();

        public UndoRedoPageMove(FileInstance file, List<PageInstance> pages, List<int> listPreIndexs, List<int> listTargetIndexs)
        {
            fileInstance = file;
            listPages = pages;
            this.listPreIndexs.AddRange(listPreIndexs);
            this.listTargetIndexs.AddRange(listTargetIndexs);
            if (file != null && file.CurrentPage != null)
            {
                currentPage = file.CurrentPage;
            }
        }

        public override void Redo()
        {
            if (fileInstance != null && listPages != null && listPages.Count > 0)
            {
                try
                {
                    GalroRo.FileManager.Instance.MovePage(fileInstance, listPages, listPreIndexs, listTargetIndexs);

                    if (currentPage != null)
                    {
                        GalroRo.FileManager.Instance.SwitchCurrentPage(fileInstance, currentPage);
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception from the move or the page switch is logged and not rethrown.
                    LogHelper.LogError(ex, "");
                }
            }
        }

        public override void Undo()
        {
            if (fileInstance != null && listPages != null && listPages.Count > 0)
            {
                try
                {
                    GalroRo.FileManager.Instance.MovePage(fileInstance, listPages, listTargetIndexs, listPreIndexs);

                    if (currentPage != null)
                    {
                        GalroRo.FileManager.Instance.SwitchCurrentPage(fileInstance, currentPage);
                    }
                }
                catch (System.Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }
            }
        }
    }
}
