/*
 * Undo record for deleting one or more actions from page items. Each ActionUndoRedoInfo carries
 * the action data, its owning item and its former index. Undo rebuilds parallel lists of actions
 * and indices and re-adds them through FileManager, while redo removes the same action objects
 * again. Nothing happens when the file, the page or the info list is missing or empty.
 */
using UnityEngine;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec;

namespace EltaTix.UndoRedoOperations
{
    //删除动作的undo/redo
    public class UndoRedoActionDelete : UndoRedoOperation
    {
        private PriviZo.PPTFile.FileInstance fileInstance = null;
        private PriviZo.PPTPage.PageInstance pageInstance = null;
        private List<ActionUndoRedoInfo> listActionInfos = null;

        public UndoRedoActionDelete(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page, List<ActionUndoRedoInfo> listActionInfos)
        {
            fileInstance = file;
            pageInstance = page;
            this.listActionInfos = listActionInfos;
        }

        public override void Undo()
        {
            if (fileInstance == null || pageInstance == null || listActionInfos == null || listActionInfos.Count <= 0)
                return;

            List<int> listIndex = new List<int>();
            List<ActionData> actions = new List<ActionData>();
            for (int i = 0; i < listActionInfos.Count; i++)
            {
                // Before re-adding, the action's itemId is taken from the owning item's current
                // Data.Id so the restored action refers to that item as it now exists.
                listActionInfos[i].actionData.itemId = listActionInfos[i].item.Data.Id;
                actions.Add(listActionInfos[i].actionData);
                // Indices stay aligned with actions by position: entry i of listIndex is where
                // actions[i] goes back.
                listIndex.Add(listActionInfos[i].actionIndex);
            }

            if (listIndex.Count == 0)
                FileManager.Instance.AddAction(fileInstance, pageInstance, actions);
            else
                FileManager.Instance.AddAction(fileInstance, pageInstance, actions, listIndex);
        }

        public override void Redo()
        {
            if (fileInstance == null || pageInstance == null || listActionInfos == null || listActionInfos.Count <= 0)
                return;
            List<ActionData> actions = new List<ActionData>();
            for (int i = 0; i < listActionInfos.Count; i++)
            {
                actions.Add(listActionInfos[i].actionData);
            }

            FileManager.Instance.RemoveAction(fileInstance, pageInstance, actions);
        }
    }
}
