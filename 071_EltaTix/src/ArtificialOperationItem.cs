/*
 * Handles items that the user adds or deletes by hand. Each add or delete is pushed to
 * UndoRedoManager as an undo operation, and then selection, focus and subscribers are updated.
 * Adds select the items that lie on the current page, focus a single added item or else the
 * AppManager, check pointer enter and exit again at the mouse position, and finally raise
 * onAddItemAction. Deletes clear the selection, raise the selection-changed event and then raise
 * onDeleteItemAction. The single-item overloads wrap the item in a list and ignore null.
 */
using Autofac;
using BasicOperation;
using EltaTix.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using FileManager = GalroRo.FileManager;

namespace EltaTix
{
    /// <summary>
    /// 手动操作记录，自动调用记录将不执行这里的方法
    /// </summary>
    [Register(Singleton = true)]
    public sealed class ArtificialOperationItem
    {

        /// <summary>
        /// 视图添加对象时触发的回调
        /// </summary>
        public Action<FileInstance, PageInstance, List<BaseInstance>> onAddItemAction;

        /// <summary>
        /// 视图删除对象时触发的回调
        /// </summary>
        public Action<FileInstance, PageInstance, List<BaseInstance>> onDeleteItemAction;


        public void OnAddItem(FileInstance file, PageInstance page, BaseInstance item)
        {
            if (item == null)
            {
                return;
            }
            OnAddItems(file, page, new List<BaseInstance>() { item });
        }

        /// <summary>
        /// A null list does nothing; an empty list still records an undo entry and puts focus on
        /// AppManager.
        /// </summary>
        public void OnAddItems(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            if (items == null)
            {
                return;
            }

            RecordAdd(file, page, items);

            SelectItems(items);

            FocusItem(items);

            // UI事件
            PointerEventData eventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventData.position = UnityEngine.Input.mousePosition;
            BasicOperation.PreciseMouseEventManager.Instance.CheckPointerEnterAndExit(eventData);

            InvokeAddItem(file, page, items);
        }

        /// <summary>
        /// Raises only onAddItemAction; unlike OnAddItems, it records no undo entry and changes no
        /// selection.
        /// </summary>
        public void InvokeAddItem(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            if (onAddItemAction != null)
            {
                onAddItemAction.Invoke(file, page, items);
            }
        }


        public void OnDeleteItem(FileInstance file, PageInstance page, BaseInstance item)
        {
            if (item == null)
            {
                return;
            }
            OnDeleteItems(file, page, new List<BaseInstance>() { item });
        }


        public void OnDeleteItems(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            if (items == null)
            {
                return;
            }

            RecordDelete(file, page, items);

            // Passing null selects an empty list, which clears the selection.
            SelectItems(null);

            InvokeDeleteItem(file, page, items);
        }

        public void InvokeDeleteItem(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            // The selection-changed event is raised before the subscribers of onDeleteItemAction
            // run.
            DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().InvokeSelectedItemsChanged();
            if (onDeleteItemAction != null)
            {
                onDeleteItemAction.Invoke(file, page, items);
            }
        }

        private void FocusItem(List<BaseInstance> items)
        {
            FocusItem focusItem = null;
            // Only a single added item can take focus, and only when its Root has a FocusItem
            // component; otherwise focus goes back to AppManager.
            if (items.Count == 1)
            {
                focusItem = items[0].Root.transform.GetComponent<FocusItem>();
            }
            if (focusItem == null)
            {
                FocusControl.Instance.SetFocus(AppManager.Instance);
            }
            else
            {
                FocusControl.Instance.SetFocus(focusItem);
            }
        }

        private void RecordAdd(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            if (items == null)
            {
                return;
            }
            UndoRedoItemAdd undo = new UndoRedoItemAdd(file, page, items);
            UndoRedoManager.Instance.AddOperation(undo);
        }

        private void RecordDelete(FileInstance file, PageInstance page, List<BaseInstance> items)
        {
            if (items == null)
            {
                return;
            }
            UndoRedoItemDelete undo = new UndoRedoItemDelete(file, page, items);
            UndoRedoManager.Instance.AddOperation(undo);
        }

        private void SelectItems(List<BaseInstance> items)
        {
            // Only items present in the current page's ListItems are selected; with no current
            // file or page, or a null list, an empty selection is applied.
            var listSelectable = new List<BaseInstance>();
            if (items != null && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (FileManager.Instance.CurrentFile.CurrentPage.ListItems.Contains(items[i]))
                    {
                        listSelectable.Add(items[i]);
                    }
                }
            }

            DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().Select(listSelectable);
        }
    }
}
