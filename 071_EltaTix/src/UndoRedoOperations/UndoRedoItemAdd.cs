/*
 * Records the addition of items to a page. Redo adds the items back, together with the actions
 * collected at construction, and Undo removes them through FileManager. The actions are read when
 * the operation is created, so they reflect what FileManager returns for each item at that moment.
 * The edit-item properties report nothing after undo and the added items after redo.
 */
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System.Collections.Generic;


namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoItemAdd : PriviZo.UndoRedo.UndoRedoOperation, SylaTec.UndoRedoOperations.IUndoRedoItemOperation
    {
        private FileInstance fileInstance;
        private PageInstance pageInstance;
        private List<BaseInstance> itemInstances;

        /// <summary>
        /// 需要恢复的动作列表
        /// </summary>
        private List<ActionData> listActions;
        /// <summary>
        /// After undo, no added item remains to edit, so null is reported; after redo, the added
        /// instances are reported.
        /// </summary>
        public List<BaseInstance> UndoEditItems { get { return null; } }
        public List<BaseInstance> RedoEditItems { get { return this.itemInstances; } }
        public UndoRedoItemAdd(FileInstance file, PageInstance page, List<BaseInstance> listItems)
        {
            fileInstance = file;
            pageInstance = page;
            itemInstances = listItems;

            // With a null or empty item list, listActions stays null and both Redo and Undo skip
            // their calls.
            if (itemInstances != null && itemInstances.Count > 0)
            {
                listActions = new System.Collections.Generic.List<ActionData>();
                for (int i = 0; i < itemInstances.Count; i++)
                {
                    List<ActionData> actions = FileManager.Instance.GetActions(fileInstance, pageInstance, itemInstances[i]);
                    if (actions != null && actions.Count > 0)
                        listActions.AddRange(actions);
                }
            }
        }

        public override void Redo()
        {
            if (fileInstance != null && pageInstance != null && itemInstances != null && itemInstances.Count > 0)
            {
                FileManager.Instance.AddItem(fileInstance, pageInstance, itemInstances, listActions);
            }
        }

        public override void Undo()
        {
            if (fileInstance != null && pageInstance != null && itemInstances != null && itemInstances.Count > 0)
            {
                FileManager.Instance.RemoveItem(fileInstance, pageInstance, itemInstances);
            }
        }

    }
}
