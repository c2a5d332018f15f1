/*
 * Lets keyboard shortcuts and mouse drags move, rotate, scale and duplicate the items currently
 * selected on a slide page. The selection is cached from ItemSelection's change event, and
 * per-item arrays of prior state are sized to match it. During a drag, CreateVirtualGameObject
 * builds translucent proxy copies of the selected items. EndDragWithCopy or EndDragWithoutCopy
 * then either adds real copies at the proxies' transforms or moves the originals there and records
 * undo, and finally removes the proxies. For shortcut edits, call SetOldProp before the change and
 * SetUndoRedo after it, so one grouped undo entry and a page snapshot are recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using Autofac;
using BasicOperation;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using _3DPPT_IMAGE;
using GalroRo;
using AIAssistantComponent;
using PriviZo.ActionComponent;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using SylaTec.UndoRedoOperations;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
using CameraManager = SylaTec.CameraManager;
using DataConvertHelper = SylaTec.DataConvertHelper;

namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// Must be disposed to detach its handlers from ItemSelection and BasicOperationModule, which
    /// the constructor attaches.
    /// </summary>
    public class ShortcutControlObj:System.IDisposable
    {
        /// <summary>
        /// Arrow-key directions used by MoveObj; Up adds to local y and Down subtracts from it.
        /// </summary>
        public enum ShortcutMoveObjDirection
        {
            Left, 
            Right,
            Up,
            Down,
        }

        /// <summary>
        /// Alpha helper for the proxy copies; CreateVirtualGameObject creates it anew once per
        /// drag.
        /// </summary>
        private ShortcutChangeItemAlpah virtualAlpah;
        /// <summary>
        /// Alpha helper for the original items; created alongside virtualAlpah, so ShowItem and
        /// EndDrag expect CreateVirtualGameObject to have run first in the drag.
        /// </summary>
        private ShortcutChangeItemAlpah OriginAlpah;
        /// <summary>
        /// Local-space units moved per MoveObj call at normal speed.
        /// </summary>
        private const int MOVEDIRECTION = 10;
        /// <summary>
        /// Local-space units moved per MoveObj call when isSlowly is set.
        /// </summary>
        private const int MOVEDIRECTION_SLOWYL = 4;

        /// <summary>
        /// Set by the module's drag-start event and cleared only at the end of EndDrag; the drag
        /// methods do nothing while it is false.
        /// </summary>
        private bool isDrag= false;
        /// <summary>
        /// Chooses EndDrag's branch: true adds real copies, false moves the originals to where the
        /// proxies were dropped.
        /// </summary>
        private bool isCopyDrag = false;

        /// <summary>
        /// Signature of OnGameObjectsScale: the object, its scale before and after one shortcut
        /// step, and the gizmo direction used.
        /// </summary>
        public delegate void GameObjectsScaleEvent(GameObject obj, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection dragDirection);
        
        /// <summary>
        /// Proxy copies, parallel to OriginItems: entry i is the proxy for OriginItems[i], because
        /// both lists are filled together and cleared together.
        /// </summary>
        List<BaseInstance> VirtualItems = new List<BaseInstance>();
        List<BaseInstance> OriginItems = new List<BaseInstance>();

        /// <summary>
        /// Axis used by RotateObj; ChangeRotateDirection cycles it.
        /// </summary>
        private GIZMOROTDIR _rotateDirection = GIZMOROTDIR.HORIZONTAL;

        /// <summary>
        /// Subscriptions made here must be undone by Dispose, or the singletons keep this object
        /// alive and keep calling it.
        /// </summary>
        public ShortcutControlObj() 
        {
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            BasicOperationModule.Instance.OnMouseDragStart +=OnMouseDragStart;
        }

        public void Dispose()
        {
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
            BasicOperationModule.Instance.OnMouseDragStart -= OnMouseDragStart;
        }

        /// <summary>
        /// Static, so every instance shares one cached selection; it is replaced only when a
        /// selection change arrives.
        /// </summary>
        private static List<BaseInstance> listSelectedItems  = new List<BaseInstance>();

        /// <summary>
        /// Sized from the static list when the instance is built, so a new instance starts with
        /// arrays matching whatever selection is already cached.
        /// </summary>
        Vector3[] OldPosition = new Vector3[listSelectedItems?.Count??0];
        Vector3[] OldRotation = new Vector3[listSelectedItems?.Count??0];
        Vector3[] OldScale = new Vector3[listSelectedItems?.Count??0];
        float[] OldWidth = new float[listSelectedItems?.Count??0];
        float[] OldHeight = new float[listSelectedItems?.Count??0];

        /// <summary>
        /// Ignores the items argument and re-reads the selection from ItemSelection. It reallocates
        /// every Old* array to the new count, so any values captured by SetOldProp are discarded as
        /// zeros.
        /// </summary>
        private void OnSelectedItemsChange(List<BaseInstance> items)
        {
            listSelectedItems = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            OldPosition = new Vector3[listSelectedItems?.Count??0];
            OldRotation = new Vector3[listSelectedItems?.Count??0];
            OldScale = new Vector3[listSelectedItems?.Count??0];
            OldWidth = new float[listSelectedItems?.Count??0];
            OldHeight = new float[listSelectedItems?.Count??0];
        }

        private void OnMouseDragStart(object sender, System.EventArgs e)
        {
            isDrag = true;
        }

        /// <summary>
        /// Only the first call in a drag builds proxies, because later calls find VirtualItems
        /// non-empty. Every call still reapplies the alphas and makes the proxies the selection, so
        /// the drag goes on moving the proxies.
        /// </summary>
        public void CreateVirtualGameObject()
        {
            if (isDrag)
            {
                if (VirtualItems != null&& VirtualItems.Count == 0)
                {
                    virtualAlpah = new ShortcutChangeItemAlpah();
                    OriginAlpah = new ShortcutChangeItemAlpah();
                    var length = listSelectedItems.Count;
                    if (listSelectedItems != null && length > 0)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            var targe = listSelectedItems[i];
                            if (targe != null)
                            {
                                // AI-assistant items get no proxy, so OriginItems and VirtualItems
                                // may be shorter than the selection, while staying aligned with
                                // each other.
                                if (!(targe is ItemAIAssistant))
                                {
                                    // Each proxy is built from a deep copy of the item's data, so
                                    // editing the proxy leaves the original's data untouched.
                                    var copyTarget = DataConvertHelper.CopyTargetObject(targe.Data) as PriviZo.DataProvider.BaseData.BaseData;
                                    BaseInstance targetInstance = ItemInstanceFactory.CreateItemInstanceByItemData(copyTarget, length,false);
                                    // The proxy is added to the current page of the current file,
                                    // which is the page EndDrag later removes it from.
                                    GalroRo.FileManager.Instance.AddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, targetInstance);

                                    // Swaps positions so the proxy takes the original's place. For
                                    // example, original at (50,20,0) and a new proxy at (0,0,0)
                                    // become proxy (50,20,0) and original (0,0,0).
                                    var temp = new Vector3();
                                    temp = targetInstance.Root.transform.localPosition;
                                    targetInstance.Root.transform.localPosition = targe.Root.transform.localPosition;
                                    targe.Root.transform.localPosition = temp;
                                    var mouse = targetInstance.Root.GetOrAddComponent<MouseEventHandler>();
                                    // Passes the x and y offset between the proxy's world position
                                    // and its data's local position to the mouse handler as the
                                    // copy-drag direction.
                                    mouse.SetCopyDragDirection((targetInstance.Root.transform.position - targetInstance.Data.LocalPosition).x, (targetInstance.Root.transform.position - targetInstance.Data.LocalPosition).y);
                                    VirtualItems.Add(targetInstance);
                                    OriginItems.Add(targe);
                                }
                            }
                        }
                    }
                }
                // Originals are shown fully opaque and proxies at 0.75 alpha, so the dragged copy
                // reads as a preview.
                ShowItem();
                DependencyInjection.Container.Resolve<ItemSelection>().Select(VirtualItems);
            }
        }
        
        /// <summary>
        /// Each list is touched only when it has items, so calling this with nothing to show does
        /// nothing.
        /// </summary>
        public void ShowItem()
        {
            if (OriginItems != null && OriginItems.Count > 0)
            {
                OriginAlpah.SetAlpah(OriginItems.ToArray(), 1f);
            }

            if (VirtualItems != null && VirtualItems.Count > 0)
            {
                virtualAlpah.SetAlpah(VirtualItems.ToArray(), 0.75f);
            }
        }
        /// <summary>
        /// Inverts ShowItem: originals go fully transparent and proxies fully opaque, so only the
        /// proxy is seen.
        /// </summary>
        public void HideVirtualItem()
        {
            if (OriginItems != null && OriginItems.Count > 0)
            {
                OriginAlpah.SetAlpah(OriginItems.ToArray(), 0f);
            }
            if (VirtualItems != null && VirtualItems.Count > 0)
            {
                virtualAlpah.SetAlpah(VirtualItems.ToArray(), 1f);
            }
        }

        /// <summary>
        /// Both public endings only set the branch flag and delegate to EndDrag, and both are
        /// ignored when no drag has started.
        /// </summary>
        public void EndDragWithoutCopy()
        {
            if (isDrag)
            {
                isCopyDrag = false;
                EndDrag();
            }
        }
        public void EndDragWithCopy()
        {
            if (isDrag)
            {
                isCopyDrag = true;
                EndDrag();
            }
        }
        /// <summary>
        /// Whichever branch runs, the proxies are removed and both lists are cleared afterward, so
        /// a failed copy still leaves no proxies behind.
        /// </summary>
        private void EndDrag()
        {
            if (isDrag)
            {
                if (OriginItems != null && OriginItems.Count > 0)
                {
                    OriginAlpah.SetAlpah(OriginItems.ToArray(), 1f);
                }
                if (isCopyDrag == true)
                {
                    try
                    {
                        // Collects the new real copies so they can become the selection and be
                        // reported as added items.
                        List<BaseInstance> list = new List<BaseInstance>();
                        if (OriginItems != null && OriginItems.Count > 0)
                        {
                            virtualAlpah.SetAlpah(OriginItems.ToArray(), 1f);
                            for (int i = 0; i < OriginItems.Count; i++)
                            {
                                var targe = OriginItems[i];
                                if (targe != null)
                                {
                                    if (!(targe is ItemAIAssistant))
                                    {
                                        Debug.LogError("EndDrag - - --------------");
                                        var copyTarget = DataConvertHelper.CopyTargetObject(targe.Data) as PriviZo.DataProvider.BaseData.BaseData;
                                        // A fresh copy of the original's data gives the new item
                                        // an identity separate from both the original and the
                                        // proxy.
                                        BaseInstance targetInstance = ItemInstanceFactory.CreateItemInstanceByItemData(copyTarget, OriginItems.Count, false);

                                        List<ActionData> actionList_origin = new List<ActionData>();
                                        // The original's actions are looked up on the current page
                                        // and each is duplicated, so the new item gets its own
                                        // actions.
                                        actionList_origin = GalroRo.FileManager.Instance.GetActions(
                                            GalroRo.FileManager.Instance.CurrentFile,
                                            GalroRo.FileManager.Instance.CurrentFile.CurrentPage,
                                            OriginItems[i]);

                                        List<ActionData> actionList_new = new List<ActionData>();
                                        if (actionList_origin != null && actionList_origin.Count > 0)
                                        {
                                            for (int ii = 0; ii < actionList_origin.Count; ii++)
                                            {
                                                ActionData origin_temp = new ActionData();
                                                origin_temp = actionList_origin[ii];
                                                if (origin_temp != null)
                                                {
                                                    var new_tep = ActionHelper.CopyActionData(origin_temp);
                                                    actionList_new.Add(new_tep);
                                                }
                                            }
                                        }

                                        // Uses index i in VirtualItems, which relies on the two
                                        // lists staying aligned as built in
                                        // CreateVirtualGameObject.
                                        BaseInstance new_tragetInstance = VirtualItems[i];
                                        // The new item's data takes the proxy's local position,
                                        // rotation and scale, placing it where the drag ended.
                                        targetInstance.Data.LocalPosition = new_tragetInstance.Root.transform.localPosition;
                                        targetInstance.Data.LocalRotation = new_tragetInstance.Root.transform.localEulerAngles;
                                        targetInstance.Data.LocalScale = new_tragetInstance.Root.transform.localScale;

                                        // Added with the duplicated actions, unlike the proxy,
                                        // which was added without any.
                                        GalroRo.FileManager.Instance.AddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, targetInstance, actionList_new);
                                        list.Add(targetInstance);

                                    }
                                }
                            }
                            // The new copies replace the proxies as the selection before the
                            // proxies are removed below.
                            DependencyInjection.Container.Resolve<ItemSelection>().Select(list);
                        }
                        // collect copy
                        DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItems(FileManager.Instance.CurrentFile,FileManager.Instance.CurrentFile.CurrentPage,list);
                    }
                    catch (System.Exception e)
                    {
                        // An exception stops the remaining copies but is only logged, and cleanup
                        // of the proxies still follows.
                        LogHelper.LogError(e);
                    }
                }
                else
                {
                    // Move branch: each original takes its proxy's final position and gets one
                    // undo step for the move.
                    if (OriginItems != null && OriginItems.Count > 0)
                    {
                        List<UndoRedoOperation> op = new List<UndoRedoOperation>();
                        for (int i = 0; i < OriginItems.Count; i++)
                        {
                            var targe = OriginItems[i];
                            if (targe != null)
                            {
                                // Only position is copied back, so any rotation or scale applied
                                // to the proxy during the drag is not transferred.
                                targe.Root.transform.localPosition = VirtualItems[i].Root.transform.localPosition;
                                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                                {
                                    try
                                    {
                                        // The old state is read from Data and the new state from
                                        // the transform. Width and height are passed the same on
                                        // both sides, so only transform changes can count as a
                                        // change.
                                        UndoRedoItemModify modify = new UndoRedoItemModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, targe, targe.Data.LocalPosition,
                                        targe.Data.LocalRotation,
                                        targe.Data.LocalScale,
                                        targe.Data.Width,
                                        targe.Data.Height,
                                        targe.Root.transform.localPosition,
                                        targe.Root.transform.localEulerAngles,
                                        targe.Root.transform.localScale,
                                        targe.Data.Width,
                                        targe.Data.Height);
                                        // Items that end where they started add no undo step.
                                        if (modify.HaveChange()) {
                                            op.Add(modify);
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        LogHelper.LogError(e);
                                    }
                                }
                                // Runs after the undo entry is built, so the entry has already
                                // read Data's pre-drag values as the old state.
                                targe.SyncData();
                            }
                        }

                        if (op.Count > 0)
                        {
                            // All moved items are grouped into one undo operation, so a single
                            // undo restores every one of them.
                            UndoRedoMultiOperations uop = new UndoRedoMultiOperations(op);
                            UndoRedoManager.Instance.AddOperation(uop);
                        }

                        // A page snapshot is taken after the move and the originals become the
                        // selection again.
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                        DependencyInjection.Container.Resolve<ItemSelection>().Select(OriginItems);

                    }
                }
                // Proxies are removed from the current page only when a file and page are open;
                // the lists are cleared either way.
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    for (int index = 0;index < VirtualItems.Count;index++)
                    {
                        var targe = VirtualItems[index];
                        if (targe != null )
                        {
                            FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, targe);
                        }
                    }
                }
                OriginItems.Clear();
                VirtualItems.Clear();

                isDrag = false;
            }
        }

        /// <summary>
        /// Builds a rotation request over every cached selected item and hands it to a new
        /// ShortcutAxisRotate. Items whose root is missing leave null slots in allObjs.
        /// </summary>
        public void RotateObj(GizmoControlType controlType, bool addAngle = false, bool rotateSlowly = false)
        {
            ShortcutRotateGizmoInfo info = new ShortcutRotateGizmoInfo();
            if (listSelectedItems != null && listSelectedItems.Count > 0)
            {
                info.allObjs = new GameObject[listSelectedItems.Count];
                for (int index = 0; index < listSelectedItems.Count; index++)
                {
                    
                    if (listSelectedItems[index]?.Root?.gameObject != null)
                    {
                        
                        info.allObjs[index] = listSelectedItems[index].Root.gameObject;
                    }
                }

                if (info.allObjs != null&&info.allObjs.Length>0)
                {
                    // The first selected object acts as the control object, and the screen bounds
                    // cover all the selected objects.
                    info.controlObj = info.allObjs[0];
                    info.screenBounds = GizmoGeneral.GetGizmo2DBounds(new List<GameObject>(info.allObjs));
                }
                info.camera = CameraManager.MainCamera;
                info.controlType = controlType;
                info.addAngle = addAngle;
                // Takes the axis chosen with ChangeRotateDirection, so that choice persists across
                // calls.
                info.rotateDirection = _rotateDirection;
                info.rotateSlowly = rotateSlowly;
                
                ShortcutAxisRotate axisRotate = new ShortcutAxisRotate();
                if (info != null)
                {
                    axisRotate.OnMouseDownEvent(info);
                }
            }
        }

        /// <summary>
        /// Cycles HORIZONTAL, then VERTICAL, then DANGLE, then back to HORIZONTAL; any other value
        /// is left unchanged.
        /// </summary>
        public void ChangeRotateDirection()
        {
            if (_rotateDirection == GIZMOROTDIR.HORIZONTAL)
            {
                _rotateDirection = GIZMOROTDIR.VERTICAL;
            }
            else if (_rotateDirection == GIZMOROTDIR.VERTICAL)
            {
                _rotateDirection = GIZMOROTDIR.DANGLE;
            }
            else if (_rotateDirection == GIZMOROTDIR.DANGLE)
            {
                _rotateDirection = GIZMOROTDIR.HORIZONTAL;
            }
            Debug.LogError("changeDirection: " + _rotateDirection);
        }

        /// <summary>
        /// Moves every cached selected item by a fixed step in local space. For example, x=100 with
        /// Left and isSlowly gives 96, and without isSlowly gives 90. This moves only transforms,
        /// so SetOldProp and SetUndoRedo have to wrap it to make the move undoable.
        /// </summary>
        public void MoveObj(ShortcutMoveObjDirection direction, bool isSlowly = false)
        {
            if (listSelectedItems != null && listSelectedItems.Count > 0)
            {
                // 如果此时聚焦在文本输入框中，则返回
                if (Text3DInputUtility.Instance.isFocus == true)
                {
                    return;
                }
                // Assumes each cached selected item and its Root are non-null, unlike the rotate
                // and scale paths, which check.
                for (int index = 0; index < listSelectedItems.Count; index++)
                {
                    var rt = listSelectedItems[index].Root.transform;
                    switch (direction)
                    {
                        case ShortcutMoveObjDirection.Left:
                            rt.localPosition = new Vector3(rt.localPosition.x - (isSlowly? MOVEDIRECTION_SLOWYL : MOVEDIRECTION), rt.localPosition.y, rt.localPosition.z);
                            break;
                        case ShortcutMoveObjDirection.Right:
                            rt.localPosition = new Vector3((rt.localPosition.x + (isSlowly? MOVEDIRECTION_SLOWYL : MOVEDIRECTION)), rt.localPosition.y, rt.localPosition.z);
                            break;
                        case ShortcutMoveObjDirection.Up:
                            rt.localPosition = new Vector3(rt.localPosition.x, (rt.localPosition.y + (isSlowly? MOVEDIRECTION_SLOWYL : MOVEDIRECTION)), rt.localPosition.z);
                            break;
                        case ShortcutMoveObjDirection.Down:
                            rt.localPosition = new Vector3(rt.localPosition.x, (rt.localPosition.y - (isSlowly? MOVEDIRECTION_SLOWYL : MOVEDIRECTION)), rt.localPosition.z);
                            break;
                    }
                    rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, rt.localPosition.z);
                }

            }
        }

        public event GameObjectsScaleEvent OnGameObjectsScale;
        
        /// <summary>
        /// Listeners added here receive one call per scaled object from ScaleObj.
        /// </summary>
        public void RegisterShortcutEventObjectsScaleListener(GameObjectsScaleEvent scaleListener)
        {
            OnGameObjectsScale += scaleListener;
        }

        public void RemoveShortcutEventObjectsScaleListener(GameObjectsScaleEvent scaleListener)
        {
            OnGameObjectsScale -= scaleListener;
        }

        /// <summary>
        /// Runs one scale step over all cached selected items through a new ShortcutAxisScale, then
        /// reports each object's before and after scale to OnGameObjectsScale. It is skipped while
        /// a text input has focus.
        /// </summary>
        public  void ScaleObj(GizmoOperateDirection direction, bool isSlowly, bool isExpand)
        {
            ShortcutAxisScaleGizmoInfo info = new ShortcutAxisScaleGizmoInfo();
            if (listSelectedItems != null && listSelectedItems.Count > 0)
            {
                if (Text3DInputUtility.Instance.isFocus == true)
                {
                    return;
                }

                info.allObjs = new GameObject[listSelectedItems.Count];
                for (int index = 0; index < listSelectedItems.Count; index++)
                {
                    if (listSelectedItems[index]?.Root?.gameObject != null)
                    {
                        info.allObjs[index] = listSelectedItems[index].Root.gameObject;
                    }
                }

                if (info.allObjs != null && info.allObjs.Length > 0)
                {
                    info.controlObj = info.allObjs[0];
                    info.screenBounds = GizmoGeneral.GetGizmo2DBounds(new List<GameObject>(info.allObjs));
                }

                info.camera = CameraManager.MainCamera;
                info.controlType = GizmoControlType.SCALE;
                info.operateDirection = direction;
                // One slot per object for previous scale data, filled by the scaler.
                info.prevScaleInfos = new PrevScaleInfo[info.allObjs.Length];
                info.isExpand = isExpand;
                info.isSlowly = isSlowly;
                
                ShortcutAxisScale axisScale = new ShortcutAxisScale();
                if (info != null)
                {
                    axisScale.OnMouseDownEvent(info);
                    for (int index = 0; index < info.allObjs.Length; index++)
                    {
                        // Expects the scaler's objs, prevScales and afterScales to be indexed the
                        // same way as allObjs.
                        OnGameObjectsScale(axisScale.objs[index],axisScale.prevScales[index], axisScale.afterScales[index],direction);
                    }
                }
            }
        }

        /// <summary>
        /// Records each selected item's state before a shortcut edit, at the same index SetUndoRedo
        /// will read. UI items use their RectTransform's rect size instead of the data's width and
        /// height.
        /// </summary>
        public void SetOldProp()
        {
            if (listSelectedItems != null && listSelectedItems.Count > 0)
            {
                for (int i = 0; i < listSelectedItems.Count; i++)
                {
                    var targe = listSelectedItems[i];
                    if (targe != null)
                    {
                        OldWidth[i] = targe.Data.Width;
                        OldHeight[i] = targe.Data.Height;
                        if (targe.Root.transform as RectTransform)
                        {
                            OldWidth[i] = (targe.Root.transform as RectTransform).rect.width;
                            OldHeight[i] = (targe.Root.transform as RectTransform).rect.height;
                        }
                        OldPosition[i] = targe.Data.LocalPosition;
                        OldRotation[i] = targe.Data.LocalRotation;
                        OldScale[i] = targe.Data.LocalScale;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs with SetOldProp. It re-reads the selection and relies on the same order and count,
        /// because the Old* arrays are indexed by selection position and are reset to zeros by any
        /// selection change in between.
        /// </summary>
        public void SetUndoRedo()
        {
            var selectedItem = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (selectedItem != null && selectedItem.Count > 0)
            {
                List<UndoRedoOperation> op = new List<UndoRedoOperation>();
                List<PageInstance> pages = new List<PageInstance>();
                for (int i = 0; i < selectedItem.Count; i++)
                {
                    var targe = selectedItem[i];
                    // Syncs each item before reading its new values from Data, so the entry's
                    // after-state matches the edited transform.
                    targe.SyncData();
                    Vector3 LocalPosition = targe.Data.LocalPosition;
                    Vector3 LocalRotation = targe.Data.LocalRotation;
                    Vector3 LocalScale = targe.Data.LocalScale;
                    float Width = targe.Data.Width;
                    float Height = targe.Data.Height;
                    if (targe.Root.transform as RectTransform)
                    {
                        Width = (targe.Root.transform as RectTransform).rect.width;
                        Height = (targe.Root.transform as RectTransform).rect.height;
                    }

                    if (selectedItem[i] is ItemImageComp)
                    {
                        // Image items also get their crop shape adjusted to their new size.
                        DependencyInjection.Container.Resolve<ImageCutEditController>().ReviseCutShapeSize((selectedItem[i] as ItemImageComp));
                    }
                    UndoRedoItemModify modify = new UndoRedoItemModify(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, selectedItem[i], OldPosition[i],
                        OldRotation[i],
                        OldScale[i],
                        OldWidth[i],
                        OldHeight[i],
                        LocalPosition,
                        LocalRotation,
                        LocalScale,
                        Width,
                        Height);
                    if (modify.HaveChange()) {
                        op.Add(modify);
                    }
                    // Each distinct page that holds an edited item is recorded once, so each page
                    // is snapshotted only once below.
                    PageInstance nowPage = FileManager.Instance.GetPage(selectedItem[i]);
                    if (nowPage != null)
                    {
                        if (!pages.Contains(nowPage))
                        {
                            pages.Add(nowPage);
                        }
                    }
                }

                if (op.Count > 0)
                {
                    // All changed items go into a single grouped undo operation; when nothing
                    // changed, no entry is added.
                    UndoRedoMultiOperations uop = new UndoRedoMultiOperations(op);
                    UndoRedoManager.Instance.AddOperation(uop);
                }

                if (pages.Count > 0)
                {
                    for (int i = 0; i < pages.Count; i++)
                    {
                        SnapshotHelper.SnapshotPage(pages[i]);
                    }
                }
            }
        }
    }
}
