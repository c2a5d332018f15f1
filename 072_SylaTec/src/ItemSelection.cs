/*
 * Translates the scene selection kept by SelectionManager into BaseInstance items through
 * FileManager, and pushes item lists back into that selection. The read methods walk
 * SelectedGameObjectList in order and skip null entries and objects without an item. They return
 * null rather than an empty list when nothing qualifies, so callers must null-check. The 2D and 3D
 * queries also filter by the gizmo type reported by each object's MouseEventHandler. Within this
 * class, the change callback is raised only by InvokeSelectedItemsChanged.
 */
using System;
using System.Collections.Generic;
using Autofac;
using BasicOperation;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
namespace SylaTec
{

    /// <summary>
    /// 选中物对象管理类
    /// <para>注：选中物取自当前选择的物体集合，在无任何Item的情况下为空Null。</para>
    /// </summary>
    [Autofac.Register(Singleton = true)]
    public class ItemSelection
    {
        /// <summary>
        /// 选定的item改变了
        /// </summary>
        public Action<List<BaseInstance>> onSelectedItemsChanged;

        /// <summary>
        /// 手动触发如下事件
        /// </summary>
        public void InvokeSelectedItemsChanged()
        {
            if (this.onSelectedItemsChanged != null)
            {
                // The list passed to listeners is null when no selected object maps to an item.
                this.onSelectedItemsChanged(GetSelectedItems());
            }
        }

        /// <summary>
        /// 获取指定物体中的Item
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public BaseInstance GetItem(GameObject gameObject)
        {
            BaseInstance retValue = null;

            if (gameObject != null)
            {
                List<GameObject> gameObjects = SelectionManager.Instance.SelectedGameObjectList;
                if (gameObjects != null && gameObjects.Count > 0)
                {
                    GameObject selectObject = null;
                    for (int i = 0; i < gameObjects.Count; i++)
                    {
                        if (gameObjects[i] != null)
                        {
                            // IsChildOf is also true when the object is the selected object
                            // itself, so the root or any of its descendants resolves to that
                            // selected root. The first matching entry in selection order wins.
                            if (gameObject.transform.IsChildOf(gameObjects[i].transform))
                            {
                                selectObject = gameObjects[i];
                                break;
                            }
                        }
                    }

                    if (selectObject != null)
                    {
                        retValue = FileManager.Instance.GetItem(selectObject);
                    }
                }
            }

            // The result is null when the object is null, nothing is selected, no selected object
            // contains it, or FileManager has no item for the matching root.
            return retValue;
        }

        /// <summary>
        /// 获取所有选择物
        /// </summary>
        /// <returns></returns>
        public List<BaseInstance> GetSelectedItems()
        {
            List<BaseInstance> retValue = null;
            List<GameObject> items = SelectionManager.Instance.SelectedGameObjectList;
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    GameObject gameObject = items[i];
                    if (gameObject != null)
                    {
                        BaseInstance item = FileManager.Instance.GetItem(gameObject);
                        if (item != null)
                        {
                            // The list is created only on the first item found, which is why a
                            // selection with no items yields null instead of an empty list.
                            if (retValue == null)
                            {
                                retValue = new List<BaseInstance>();
                            }

                            retValue.Add(item);
                        }
                    }
                }
            }

            return retValue;
        }

        /// <summary>
        /// 获取选择的2D
        /// </summary>
        /// <returns></returns>
        public List<BaseInstance> GetSelected2DItems()
        {
            // Default is the gizmo type this class treats as 2D.
            return GetSelectedByGizmoType(OperateGizmoTypes.Default);
        }

        /// <summary>
        /// 获取选中的3D对象
        /// </summary>
        /// <returns></returns>
        public List<BaseInstance> GetSelected3DItems()
        {
            return GetSelectedByGizmoType(OperateGizmoTypes.Model3D);
        }

        /// <summary>
        /// 对对象列表进行选择
        /// </summary>
        /// <param name="items"></param>
        public void Select(List<BaseInstance> items)
        {
            if (items == null || items.Count == 0)
            {
                SelectionManager.Instance.ClearSelection();
            }
            else
            {
                List<GameObject> list = new List<GameObject>(items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    // Only each item's Root object is selected. Items without a Root are dropped,
                    // and if none remain the selection is cleared.
                    if (items[i].Root != null)
                    {
                        list.Add(items[i].Root);
                    }
                }

                if (list.Count == 0)
                {
                    SelectionManager.Instance.ClearSelection();
                }
                else
                {
                    // When the selection gizmo is hidden, a non-empty request changes nothing and
                    // the previous selection stays; only the clearing branches still take effect.
                    if (OperationManager.Instance.ShowSelectionGizmo)
                    {
                        SelectionManager.Instance.Select(list);
                    }
                }
            }
        }

        /// <summary>
        /// 判定对象是否为选择对象
        /// </summary>
        /// <param name="obj"></param>
        public bool HasSelection(GameObject obj)
        {
            List<GameObject> list = SelectionManager.Instance.SelectedGameObjectList;
            if (list != null)
            {
                // This is an exact match only: a child of a selected object returns false, unlike
                // in GetItem.
                return list.Contains(obj);
            }
            return false;
        }
        /// <summary>
        /// Uses the same walk as GetSelectedItems, but an object counts only if it has a
        /// MouseEventHandler reporting the requested gizmo type. Objects without the handler are
        /// skipped.
        /// </summary>
        private List<BaseInstance> GetSelectedByGizmoType(OperateGizmoTypes gizmoTypes)
        {

            List<BaseInstance> retValue = null;
            List<GameObject> items = SelectionManager.Instance.SelectedGameObjectList;
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    GameObject gameObject = items[i];
                    if (gameObject != null)
                    {
                        MouseEventHandler mouseEventHandler = gameObject.GetComponent<MouseEventHandler>();
                        if (mouseEventHandler != null)
                        {
                            if (mouseEventHandler.GetOperateGizmoType() == gizmoTypes)
                            {
                                BaseInstance item = FileManager.Instance.GetItem(gameObject);
                                if (item != null)
                                {
                                    if (retValue == null)
                                    {
                                        retValue = new List<BaseInstance>();
                                    }

                                    retValue.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            return retValue;
        }
    }
}
