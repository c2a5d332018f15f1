/*
 * Records the deletion of items from a page together with the actions that belonged to them. The
 * constructor gathers those actions and their indexes, sorted in ascending order. Redo removes the
 * items. Undo adds the items back without actions, then re-inserts the actions at their recorded
 * indexes. UndoEditItems reports the restored items after undo, and RedoEditItems reports nothing.
 */
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemDelete : PriviZo.UndoRedo.UndoRedoOperation, SylaTec.UndoRedoOperations.IUndoRedoItemOperation
    {
        private FileInstance fileInstance;
        private PageInstance pageInstance;
        private List<BaseInstance> itemInstances;

        /// <summary>
        /// 需要恢复的动作列表
        /// </summary>
        private List<ActionData> listActions;
        private List<int> listActionIndexs;

        private Dictionary<string, BaseInstance> instancesDict;
        public List<BaseInstance> UndoEditItems { get { return this.itemInstances; } }
        public List<BaseInstance> RedoEditItems { get { return null; } }

        public UndoRedoItemDelete(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            fileInstance = file;
            pageInstance = page;
            itemInstances = listItems;

            if (itemInstances != null && itemInstances.Count > 0)
            {
                listActions = new System.Collections.Generic.List<ActionData>();
                listActionIndexs = new List<int>();

                // Indexes are read from FileManager at construction, so they describe the action
                // order at that moment.
                for (int i = 0; i < itemInstances.Count; i++)
                {
                    List<ActionData> actions = FileManager.Instance.GetActions(fileInstance, pageInstance, itemInstances[i]);
                    if (actions != null && actions.Count > 0)
                    {
                        listActions.AddRange(actions);
                    }
                }

                List<ActionDataIndex> actionDataIndexs = new List<ActionDataIndex>();
                listActions.ForEach(action => actionDataIndexs.Add(new ActionDataIndex { Data = action, Index = FileManager.Instance.GetActionIndex(fileInstance, pageInstance, action) }));

                // For actions at indexes 5, 2 and 8, sorting produces indexes [2, 5, 8] with the
                // actions in matching order, so the two lists stay paired entry by entry.
                actionDataIndexs.Sort((a, b) => {
                    if (a.Index > b.Index) return 1;
                    else if (a.Index < b.Index) return -1;
                    else return 0;
                });

                listActions.Clear();
                listActionIndexs = new List<int>();

                actionDataIndexs.ForEach(data => {
                    listActions.Add(data.Data);
                    listActionIndexs.Add(data.Index);
                });
            }
        }

        public override void Redo()
        {
            if (fileInstance != null && pageInstance != null && itemInstances != null && itemInstances.Count > 0)
            {
                FileManager.Instance.RemoveItem(fileInstance, pageInstance, itemInstances);
            }
        }

        public override void Undo()
        {
            if(fileInstance!=null && pageInstance!=null && itemInstances!=null && itemInstances.Count>0)
            {
                instancesDict = new Dictionary<string, BaseInstance>();
                // Ids are read before AddItem runs. Dictionary.Add throws if two items share an
                // Id.
                itemInstances.ForEach(instance => { instancesDict.Add(instance.Data.Id, instance); });
                // Actions are passed as null here because they are re-added separately below at
                // their recorded indexes.
                FileManager.Instance.AddItem(fileInstance, pageInstance, itemInstances, null);

                if(listActions!=null && listActions.Count>0 && listActionIndexs!=null && listActionIndexs.Count>0)
                {
                    // Each action whose itemId matches a recorded Id takes the Id its instance
                    // carries after AddItem. If re-adding gave the item a new Id, its actions
                    // follow it; if the Id is unchanged, the same value is written back.
                    listActions.ForEach(action => { if (instancesDict.ContainsKey(action.itemId))action.itemId = instancesDict[action.itemId].Data.Id; });
                    FileManager.Instance.AddAction(fileInstance, pageInstance, listActions, listActionIndexs);
                }
            }
        }

    }
}
