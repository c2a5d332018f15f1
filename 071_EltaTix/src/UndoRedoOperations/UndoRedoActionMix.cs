/*
 * Undo record for a combined edit that removes some actions and adds others on one page in a
 * single step. Redo removes the deleted set and then adds the added set. Undo reverses both the
 * sets and the order: it first removes the added actions and then restores the deleted ones at
 * their recorded indices. Either list may be null or empty, in which case only the other half
 * runs.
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
    //组合动作，删除当前有效的动作并且添加指定的动作
    class UndoRedoActionMix : UndoRedoOperation
    {
        private PriviZo.PPTFile.FileInstance fileInstance = null;
        private PriviZo.PPTPage.PageInstance pageInstance = null;
        private List<ActionUndoRedoInfo> listAddActionInfos = null;
        private List<ActionUndoRedoInfo> listDeleteActionInfos = null;

        public UndoRedoActionMix(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page, List<ActionUndoRedoInfo> listAddActionInfos, List<ActionUndoRedoInfo> listDeleteActionInfos)
        {
            fileInstance = file;
            pageInstance = page;
            this.listAddActionInfos = listAddActionInfos;
            this.listDeleteActionInfos = listDeleteActionInfos;
        }

        /// <summary>
        /// Removal runs first, so the recorded indices of the added actions are applied to the list
        /// as it stands after the deletions.
        /// </summary>
        public override void Redo()
        {
            if (fileInstance == null || pageInstance == null)
                return;

            //delete
            if (listDeleteActionInfos != null && listDeleteActionInfos.Count > 0)
            {
                List<ActionData> actionsDeleteActions = new List<ActionData>();
                for (int i = 0; i < listDeleteActionInfos.Count; i++)
                {
                    actionsDeleteActions.Add(listDeleteActionInfos[i].actionData);
                }

                FileManager.Instance.RemoveAction(fileInstance, pageInstance, actionsDeleteActions);
            }

            //add
            if (listAddActionInfos != null && listAddActionInfos.Count > 0)
            {
                List<int> listIndex = new List<int>();
                List<ActionData> actionsAddActions = new List<ActionData>();
                for (int i = 0; i < listAddActionInfos.Count; i++)
                {
                    // As in the delete record, itemId is refreshed from the owning item's Data.Id
                    // before the action is inserted, and listIndex[i] holds the target index for
                    // actionsAddActions[i].
                    listAddActionInfos[i].actionData.itemId = listAddActionInfos[i].item.Data.Id;
                    actionsAddActions.Add(listAddActionInfos[i].actionData);
                    listIndex.Add(listAddActionInfos[i].actionIndex);
                }

                if (listIndex.Count == 0)
                    FileManager.Instance.AddAction(fileInstance, pageInstance, actionsAddActions);
                else
                    FileManager.Instance.AddAction(fileInstance, pageInstance, actionsAddActions, listIndex);
            }

        }

        /// <summary>
        /// Undo runs in the opposite order to Redo: the added actions come out first, so the
        /// deleted ones go back into a list without the added actions, as it was before the edit
        /// started.
        /// </summary>
        public override void Undo()
        {
            if (fileInstance == null || pageInstance == null)
                return;

            //remove
            if (listAddActionInfos != null && listAddActionInfos.Count > 0)
            {
                // Removal only needs the action objects, so no indices or item ids are gathered
                // here.
                List<ActionData> actionsAddActions = new List<ActionData>();
                for (int i = 0; i < listAddActionInfos.Count; i++)
                {
                    actionsAddActions.Add(listAddActionInfos[i].actionData);
                }

                FileManager.Instance.RemoveAction(fileInstance, pageInstance, actionsAddActions);
            }

            //add
            if (listDeleteActionInfos != null && listDeleteActionInfos.Count > 0)
            {
                List<int> listIndex = new List<int>();
                List<ActionData> actionsDeleteActions = new List<ActionData>();

                for (int i = 0; i < listDeleteActionInfos.Count; i++)
                {
                    // Restored actions take their itemId from the owning item again, and each
                    // recorded actionIndex is passed alongside its action by position.
                    listDeleteActionInfos[i].actionData.itemId = listDeleteActionInfos[i].item.Data.Id;
                    actionsDeleteActions.Add(listDeleteActionInfos[i].actionData);
                    listIndex.Add(listDeleteActionInfos[i].actionIndex);
                }

                if (listIndex.Count == 0)
                    FileManager.Instance.AddAction(fileInstance, pageInstance, actionsDeleteActions);
                else
                    FileManager.Instance.AddAction(fileInstance, pageInstance, actionsDeleteActions, listIndex);
            }
        }
    }
}
