/*
 * Connects the gizmo, selection and shortcut plugin to the document model, the cursor queue and
 * usage statistics. Initialize configures the plugin and subscribes this object's handlers to
 * plugin, action-module and language events, and Release takes those subscriptions back off. Gizmo
 * callbacks arrive with a GameObject, which is turned into a document item through FileManager;
 * the scaling or rotation work is then handed to that object's PPTMouseEventHandler. The pointer
 * handlers push a cursor style onto CursorManager when a gizmo is entered and pop it when it is
 * left or released. A drag in progress keeps that cursor until the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using BasicOperation;
using SylaTec;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Statistic;
using PriviZo.ActionComponent;
using Autofac;
using EltaTix.CursorSystem;
using PriviZo.Form;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
using MouseEventHandler = BasicOperation.MouseEventHandler;

namespace EltaTix
{
    /// <summary>
    /// Process-wide singleton reached through Instance; the private constructor stops any other
    /// code from creating a copy.
    /// </summary>
    public class BasicOperationModule
    {

        /// <summary>
        /// Created lazily by the first read of Instance and kept for the rest of the process.
        /// </summary>
        private static BasicOperationModule _instance;

        /// <summary>
        /// Lock object that guards creation of _instance.
        /// </summary>
        private static object locker = new object();

        public static BasicOperationModule Instance
        {
            get
            {
                // The outer check avoids taking the lock on every read once the instance exists.
                // The inner check stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new BasicOperationModule();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised only by OnMouseStartDragInvoke, which other code calls when a drag begins.
        /// </summary>
        public event EventHandler OnMouseDragStart;

        /// <summary>
        /// Raised only by OnMouseEndDragInvoke, the counterpart of OnMouseDragStart.
        /// </summary>
        public event EventHandler OnMouseDragEnd;

        private BasicOperationModule()
        {
        }

        ~BasicOperationModule()
        {
            
        }

        /// <summary>
        /// Reads the main camera and layer ids when it is called, so those must already be set up.
        /// Each handler is attached once per call, and C# delegates accept duplicates. Calling this
        /// twice would therefore run each handler twice, and one Release removes only one copy.
        /// </summary>
        public void Initialize()
        {
            BasicOperation.ConfigParams parms = new BasicOperation.ConfigParams();

            parms.mainRenderCamera = SylaTec.CameraManager.MainCamera;
            // The shift binds tighter than the bitwise OR, so this builds a mask with one bit per
            // layer. For example, layers 8 and 9 give 256 | 512 = 768.
            parms.selectableLayerBinary = 1 << SylaTec.LayerId.Selectable | 1 << SylaTec.LayerId.PlayerLayer;
            // Unlike the two masks around it, this is a plain layer index with no shift applied.
            parms.gizmoLayerIdx = SylaTec.LayerId.GizmoLayer;
            parms.unSelectableLayerBinary = 1 << SylaTec.LayerId.UI;
            // Asset bundle path under the platform's StreamingAssets folder.
            parms.resourcePath = Application.streamingAssetsPath + "/ThirdPlugins/BasicOperation/basicoperationres.ab";
            // Shortcuts start switched off. EnableShortcut later toggles isSupportShortcut,
            // limitMoveStepRange and handlePositionAdapt together through ShortcutUtility.Config.
            parms.shortcutConfig.isSupportShortcut = false;
            parms.shortcutConfig.handlePositionAdapt = false;
            parms.shortcutConfig.limitMoveStepRange = false;
            // Distance of one shortcut move step.
            parms.shortcutConfig.moveShortcutDelta = 0.1f;
            parms.single2DGizmo = false;

            // The plugin is initialised only after every field of parms has been filled in. The
            // static tweaks and manager calls below come after it.
            BasicOperation.BasicOperationPlugin.Instance.Init(parms);

            EasyGizmoManager.GIZMO_FRAME_WIDTH = 2f;
            EasyGizmoManager.ROTATE_RADIUS_EXPAND = 15f;
            //设置选择框线条颜色
            EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle = ObjectSelectionBoxStyle.MaterialRenderer;
            // Color32 channels run from 0 to 255, and Color channels from 0 to 1. This converts to
            // roughly (1, 0.753, 0, 1), because 192 / 255 ≈ 0.753.
            EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor = (Color)new Color32(255, 192, 0, 255);


            // Camera depth sets the drawing order between cameras: higher depths draw later, on
            // top.
            BasicOperation.CameraManager.Instance.GizmoCam.depth = 0;

            // Each registration from here down has a matching removal in Release.
            ShortcutKeysManager.Instance.shorcutControlObj.RegisterShortcutEventObjectsScaleListener(OnShortcutScalingObject);

            SelectionManager.Instance.RegisterSelectionListChangeListener(SelectionChange);
            

            OperationManager.Instance.RegisterCustomGizmoEventObjectsControlOverListener(OnControlOver);
            OperationManager.Instance.RegisterCustomGizmoEventObjectsPreScaleListener(OnPrevScalingObject);
            OperationManager.Instance.RegisterCustomGizmoEventObjectsScaleListener(OnScalingObject);
            OperationManager.Instance.RegisterCustomGizmoEventObjectsRotateListener(OnRotatingObject);
            // OnGizmo2DEventInvoke is registered as the move-end listener. Its only effect is to
            // record a statistic.
            OperationManager.Instance.RegisterCustomGizmoEventObjectsMoveEndListener(OnGizmo2DEventInvoke);
            OperationManager.Instance.RegisterAttachGizmoListener(SetGameObjectTips);

            // These are static events, so the subscriptions outlive any single gizmo object.
            GizmoEventHandler.OnGMouseEnter += OnGMouseEnter;
            GizmoEventHandler.OnGMouseDown += OnGMouseDown;
            GizmoEventHandler.OnGMouseUp += OnGMouseUp;
            GizmoEventHandler.OnGMouseEndDrag += OnGMouseEndDrag;
            GizmoEventHandler.OnGMouseExit += OnGMouseExit;
            GizmoEventHandler.OnGMouseInteractable += OnGMouseInteractable;

            // Both revert and completion are sent to OnActionRevert, so the gizmo reappears after
            // either one. OnReadPlayActionEvent is the counterpart that hides it.
            ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionRevert);
            ActionModuleEvent.OnReadPlayActionEvent.AddListener(OnReadPlayActionEvent);

            // Removes every EditorObjectSelection component except the singleton's, leaving one
            // active selector. Destroy removes only the component, not its GameObject, and Unity
            // carries it out at the end of the frame.
            EditorObjectSelection[] objSelections = UnityEngine.Object.FindObjectsOfType(typeof(EditorObjectSelection)) as EditorObjectSelection[];
            for (int i = 0; i < objSelections.Length; i++)
            {
                if (objSelections[i] != EditorObjectSelection.Instance)
                {
                    GameObject.Destroy(objSelections[i]);
                }
            }

            // In student mode the selection gizmo, dragging and the selection box outline are all
            // switched off.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.Student)
            {
                OperationManager.Instance.ShowSelectionGizmo = false;
                OperationManager.Instance.DragEnabled = false;
                SelectionManager.Instance.ISDrawBoxLineEnabled = false;
            }
            // The subscribed handler has an empty body.
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        /// <summary>
        /// When an action is played back, hides the gizmo if the action's item belongs to the
        /// current selection. It does nothing unless a file and page are open and the gizmo manager
        /// is enabled.
        /// </summary>
        void OnReadPlayActionEvent(ActionData data)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (EasyGizmoManager.Instance.Benable)
                {
                    var item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, data.itemId);
                    // ItemSelection is resolved from the Autofac container on every call instead
                    // of being cached.
                    var selection = DependencyInjection.Container.Resolve<ItemSelection>();

                    // Selection is checked against item.Root, so an action on a child item still
                    // counts when its root is selected.
                    if (item != null && selection.HasSelection(item.Root))
                    {
                        EasyGizmoManager.Instance.ShowGizmo(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the gizmo again after an action is reverted or completed, but only if the action's
        /// item root is still selected. It returns quietly when there is no file or page, the
        /// manager is disabled, or the data or item is null.
        /// </summary>
        void OnActionRevert(ActionData actionData)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (EasyGizmoManager.Instance.Benable)
                {
                    if(actionData != null)
                    {
                        BaseInstance item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                        if(item != null)
                        {
                            ItemSelection selection = DependencyInjection.Container.Resolve<ItemSelection>();

                            if (selection.HasSelection(item.Root))
                            {
                                EasyGizmoManager.Instance.ShowGizmo(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes Initialize's subscriptions. The plugin settings and the student-mode flags are
        /// left as they are.
        /// </summary>
        public void Release()
        {
            ShortcutKeysManager.Instance.shorcutControlObj.RemoveShortcutEventObjectsScaleListener(OnShortcutScalingObject);
            SelectionManager.Instance.RemoveSelectionLister(SelectionChange);

            // An exception from one removal skips the rest of this block and is logged. The next
            // block still runs.
            try
            {
                OperationManager.Instance.RemoveCustomGizmoEventObjectsControlOvListener(OnControlOver);
                OperationManager.Instance.RemoveCustomGizmoEventObjectsPreScaleListener(OnPrevScalingObject);
                OperationManager.Instance.RemoveCustomGizmoEventObjectsScaleListener(OnScalingObject);
                OperationManager.Instance.RemoveCustomGizmoEventObjectsRotateListener(OnRotatingObject);
                OperationManager.Instance.RemoveCustomGizmoEventObjectsMoveEndListener(OnGizmo2DEventInvoke);
                OperationManager.Instance.RemoveAttachGizmoListener(SetGameObjectTips);
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);
            }

            try
            {
                GizmoEventHandler.OnGMouseEnter -= OnGMouseEnter;
                GizmoEventHandler.OnGMouseDown -= OnGMouseDown;
                GizmoEventHandler.OnGMouseUp -= OnGMouseUp;
                GizmoEventHandler.OnGMouseEndDrag -= OnGMouseEndDrag;
                GizmoEventHandler.OnGMouseExit -= OnGMouseExit;
                GizmoEventHandler.OnGMouseInteractable -= OnGMouseInteractable;
            }
            catch(Exception e)
            {
                LogHelper.LogError(e);
            }

            // These removals sit outside any try block, so an exception here stops the rest of
            // Release.
            ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionRevert);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionRevert);
            ActionModuleEvent.OnReadPlayActionEvent.RemoveListener(OnReadPlayActionEvent);
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }
        
        /// <summary>
        /// 工具栏操作方法调用
        /// 使能快捷键操作
        /// </summary>
        /// <param name="enable"></param>
        public void EnableShortcut(bool enable)
        {
            // Returns early when the state would not change, which avoids a needless gizmo redraw.
            if(enable == ShortcutUtility.Config.isSupportShortcut)
            {
                return;
            }
            ShortcutUtility.Config.isSupportShortcut = enable;
            ShortcutUtility.Config.limitMoveStepRange = enable;
            ShortcutUtility.Config.handlePositionAdapt = enable;
            // Redraws the gizmo with its current visibility so the new shortcut settings take
            // effect. A hidden gizmo stays hidden.
            EasyGizmoManager.Instance.ShowGizmo(EasyGizmoManager.Instance.Benable);
        }

        /// <summary>
        /// Passes the plugin's selection-change notice on to ItemSelection's listeners. The sender
        /// and args are not read.
        /// </summary>
        private void SelectionChange(object sender, SelectionEventArgs args)
        {
            var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            itemSelection.InvokeSelectedItemsChanged();
        }

        /// <summary>
        /// gizmo操控结束
        /// </summary>
        /// <param name="gizmoKind"></param>
        /// <param name="operateDirection"></param>
        /// <param name="objs"></param>
        private void OnControlOver(GizmoKind gizmoKind,GizmoOperateDirection operateDirection, List<GameObject> objs)
        {
            // Called when a gizmo manipulation ends; only the Edit2DScale kind leads to any
            // action. An object with no item of its own falls back to the nearest
            // MouseEventHandler above it. Unity's GetComponentInParent also checks the object
            // itself.
            foreach (var obj in objs)
            {
                BaseInstance item = FileManager.Instance.GetItem(obj);
                if (item == null)
                {
                    MouseEventHandler handle = obj.GetComponentInParent<MouseEventHandler>();
                    if (handle != null)
                    {
                        item = FileManager.Instance.GetItem(handle.gameObject);
                    }
                }
                if (item == null)
                    continue;

                if (gizmoKind == GizmoKind.Edit2DScale)
                {
                    // The handler is taken from obj itself, even when the item was found through
                    // an ancestor.
                    var mouseHander = obj.GetComponent<PPTMouseEventHandler>();
                    if (mouseHander != null)
                    {
                        mouseHander.OnScalingOver(item, operateDirection);
                    }
                }
            }
        }

        /// <summary>
        /// 缩放前图元尺寸和坐标信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        PrevScaleInfo OnPrevScalingObject(GameObject obj, GizmoOperateDirection dragDirection)
        {
            // Returns a default PrevScaleInfo when obj has no PPTMouseEventHandler. Otherwise it
            // passes along the item from GetItem, which may be null.
            PPTMouseEventHandler behaviour = obj.GetComponent<PPTMouseEventHandler>();
            if (behaviour == null)
            {
                return new PrevScaleInfo();
            }
            return behaviour.OnPrevScalingObject(FileManager.Instance.GetItem(obj), dragDirection);
        }

        /// <summary>
        /// 2D缩放
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        /// <param name="dragDirection"></param>
        private void OnScalingObject(GameObject obj, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection dragDirection)
        {
            // Exceptions are logged and not rethrown, so one failing object does not break the
            // plugin's callback loop.
            try
            {
                BaseInstance item = FileManager.Instance.GetItem(obj);

                if (item != null)
                {
                    PPTMouseEventHandler behaviour = obj.GetComponent<PPTMouseEventHandler>();
                    if (behaviour != null)
                    {
                        behaviour.OnScalingObject(item, prevScale, afterScale, dragDirection);
                    }

                }
            }
            catch (Exception e)
            {
                Debug.LogError("## CS:BasicOperationModule Func:" + "OnScalingObject" + " Info:" + e);
            }
        }

        /// <summary>
        /// Handles shortcut-driven scaling. Form items are resized through FormDisplayManager;
        /// every other item goes through its PPTMouseEventHandler, the same path as gizmo scaling.
        /// </summary>
        private void OnShortcutScalingObject(GameObject obj, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection dragDirection)
        {
            try
            {
                BaseInstance item = FileManager.Instance.GetItem(obj);

                if (item != null)
                {
                    if (item is ItemFormComp)
                    {
                        ItemFormComp fo = item as ItemFormComp;
                        if(fo != null)
                        {
                            // New size = current sizeDelta + (afterScale − prevScale). For
                            // example, sizeDelta (200,100), prev (200,100) and after (220,100)
                            // give (220,100). An object without a RectTransform throws here, and
                            // the catch below logs it.
                            FormDisplayManager.Instance.RefreshSize(fo, (obj.transform as RectTransform).sizeDelta + afterScale - prevScale, true);
                        }
                    }
                    else
                    {
                        PPTMouseEventHandler behaviour = obj.GetComponent<PPTMouseEventHandler>();
                        if (behaviour != null)
                        {
                            behaviour.OnScalingObject(item, prevScale, afterScale, dragDirection);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("## CS:BasicOperationModule Func:" + "OnShortcutScalingObject" + " Info:" + e);
            }
        }

        /// <summary>
        /// 2D旋转
        /// </summary>
        /// <param name="obj"></param>
        private void OnRotatingObject(GameObject obj)
        {
            // The item passed along may be null when GetItem finds nothing.
            PPTMouseEventHandler behaviour = obj.GetComponent<PPTMouseEventHandler>();
            if (behaviour != null)
            {
                behaviour.OnRotatingObject(FileManager.Instance.GetItem(obj));
            }
        }
        
        /// <summary>
        /// Records whether a finished move pushed the object farther from or closer to the camera.
        /// A positive dot product with the camera's forward vector means "调远"; zero or negative
        /// means "调近".
        /// </summary>
        private void OnGizmo2DEventInvoke(GameObject obj, Vector3 preLocation, Vector3 afterLocation)
        {
            if (obj != null)
            {
                Vector3 moveVec3Diff = afterLocation - preLocation;
                Vector3 camForward = SylaTec.CameraManager.MainCamera.transform.forward;
                string operateType = string.Empty;

                // For example, forward (0,0,1) with a move of (0,0,2) gives 2, so "调远". A sideways
                // move of (1,0,0) gives 0 and falls to "调近".
                if (Vector3.Dot(moveVec3Diff, camForward) > 0)
                {
                    operateType = "调远";
                }
                else
                {
                    operateType = "调近";
                }

                Dictionary<string, string> dicEvent = new Dictionary<string, string>();
                dicEvent.Add("OperateType", operateType);
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_AdjustItemDistance], dicEvent);
            }
        }
        
        /// <summary>
        /// The null check avoids invoking an event that has no subscribers.
        /// </summary>
        public void OnMouseStartDragInvoke()
        {
            if (this.OnMouseDragStart != null)
            {
                this.OnMouseDragStart.Invoke(this, EventArgs.Empty);
            }
        }

        public void OnMouseEndDragInvoke()
        {
            if (this.OnMouseDragEnd != null)
            {
                this.OnMouseDragEnd.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Chooses the cursor for a gizmo kind. Kinds not listed get Arrow. Enter, exit and release
        /// all call this again, so the same event info must give the same style each time for
        /// dequeueing to match.
        /// </summary>
        private CursorStyle GetGizmoCursorStyle(GizmoEventInfo eventInfo)
        {
            CursorStyle cursorStyle = CursorStyle.Arrow;
            switch (eventInfo.gizmoKind)
            {
                case GizmoKind.Edit2DRotate_Vert:
                    cursorStyle = CursorStyle.Rotate_Vert;
                    break;
                case GizmoKind.Edit2DRotateVert_Up:
                    cursorStyle = CursorStyle.Rotate_Vert_Up;
                    break;
                case GizmoKind.Edit2DRotateVert_Down:
                    cursorStyle = CursorStyle.Rotate_Vert_Down;
                    break;
                case GizmoKind.Edit2DRotate_Hori:
                    cursorStyle = CursorStyle.Rotate_Hori;
                    break;
                case GizmoKind.Edit2DRotateHori_Up:
                    cursorStyle = CursorStyle.Rotate_Hori_Up;
                    break;
                case GizmoKind.Edit2DRotateHori_Down:
                    cursorStyle = CursorStyle.Rotate_Hori;
                    break;
                case GizmoKind.Edit2DRotate_Roll:
                    cursorStyle = CursorStyle.Rotate;
                    break;
                case GizmoKind.Edit2DRotateRollClockwise:
                    cursorStyle = CursorStyle.Rotate_Anti_Clock;
                    break;
                case GizmoKind.Edit2DRotateRollAntiClockwise:
                    cursorStyle = CursorStyle.Rotate_Clockwise;
                    break;
                // For scale handles the cursor depends on which handle was hit, not only on the
                // gizmo kind.
                case GizmoKind.Edit2DScale:
                    {
                        GizmoOperateDirection ScaleOverMove = GetScaleDirection(eventInfo);
                        cursorStyle = GetScaleCursorSytle(ScaleOverMove);
                    }
                    break;
                case GizmoKind.FarNear:
                    cursorStyle = CursorStyle.FarNear;
                    break;
                case GizmoKind.Far:
                    cursorStyle = CursorStyle.Far;
                    break;
                case GizmoKind.Near:
                    cursorStyle = CursorStyle.Near;
                    break;
            }
            return cursorStyle;
        }

        /// <summary>
        /// Finds which scale handle was hit from its position in TwoDScaleballSet on the
        /// MonGizmoScript of its parent. It returns None if the parent, script or list is missing,
        /// or if the handle is not in the list. currentGizmo itself must not be null.
        /// </summary>
        private GizmoOperateDirection GetScaleDirection(GizmoEventInfo eventInfo)
        {
            GizmoOperateDirection ScaleOverMove = GizmoOperateDirection.None;
            var monGizmo = eventInfo.currentGizmo.transform.parent;
            if (monGizmo != null)
            {
                MonGizmoScript monGizmoScript = monGizmo.GetComponent<MonGizmoScript>();
                if (monGizmoScript != null)
                {
                    var gizmoSets = monGizmoScript.GizmoComponent.TwoDScaleballSet;
                    if (gizmoSets != null)
                    {
                        var index = gizmoSets.IndexOf(eventInfo.currentGizmo);
                        if (index >= 0)
                        {
                            // The list position is cast straight to the enum, so the list order
                            // must follow the enum's declared order. Reordering either one changes
                            // which cursor appears.
                            ScaleOverMove = (GizmoOperateDirection)index;
                        }
                    }
                }
            }
            return ScaleOverMove;
        }

        /// <summary>
        /// Opposite handles share one resize cursor: for example, UpperLeft and LowerRight both
        /// give Size_NWSE. None and any unlisted value fall back to Arrow.
        /// </summary>
        private CursorStyle GetScaleCursorSytle(GizmoOperateDirection scaleOperation)
        {
            CursorStyle cursorStyle = CursorStyle.Arrow;
            switch (scaleOperation)
            {
                case GizmoOperateDirection.UpperLeft:
                case GizmoOperateDirection.LowerRight:
                    cursorStyle = CursorStyle.Size_NWSE;
                    break;
                case GizmoOperateDirection.UpperCenter:
                case GizmoOperateDirection.LowerCenter:
                    cursorStyle = CursorStyle.Size_NS;
                    break;
                case GizmoOperateDirection.UpperRight:
                case GizmoOperateDirection.LowerLeft:
                    cursorStyle = CursorStyle.Szie_NESW;
                    break;
                case GizmoOperateDirection.MiddleRight:
                case GizmoOperateDirection.MiddleLeft:
                    cursorStyle = CursorStyle.Size_WE;
                    break;
            }
            return cursorStyle;
        }

        #region event handler

        /// <summary>
        /// Priority 1000 with the gizmo as bindObj ties this cursor to the handle. Exit, release or
        /// end-of-drag removes it again by style.
        /// </summary>
        void OnGMouseEnter(GizmoEventInfo eventInfo)
        {
            var edit2dCursorStyle = this.GetGizmoCursorStyle(eventInfo);
            CursorManager.Enqueue(new CursorInfo()
            {
                cursorStyle = edit2dCursorStyle,
                bindObj = eventInfo.currentGizmo,
                priority = 1000
            });
        }

        /// <summary>
        /// Pressing a scale handle swaps its directional resize cursor for Cross. The directional
        /// style is worked out again here so that the same entry is dequeued.
        /// </summary>
        void OnGMouseDown(GizmoEventInfo eventInfo)
        {
            if (eventInfo.gizmoKind == GizmoKind.Edit2DScale)
            {
                var ScaleMove = this.GetScaleDirection(eventInfo);
                CursorManager.Dequeue(GetScaleCursorSytle(ScaleMove));
                CursorManager.Enqueue(new CursorInfo()
                {
                    cursorStyle = CursorStyle.Cross,
                    bindObj = eventInfo.currentGizmo,
                    priority = 1000
                });
            }
        }

        /// <summary>
        /// Removes the Cross pushed by OnGMouseDown.
        /// </summary>
        void OnGMouseUp(GizmoEventInfo eventInfo)
        {
            if (eventInfo.gizmoKind == GizmoKind.Edit2DScale)
            {
                CursorManager.Dequeue(CursorStyle.Cross);
            }
        }

        /// <summary>
        /// For scale handles, removes the Cross. For other gizmos, removes the cursor that
        /// OnGMouseExit kept because a drag was running, but only if the pointer has already left
        /// the gizmo.
        /// </summary>
        void OnGMouseEndDrag(GizmoEventInfo eventInfo)
        {
            if (eventInfo.gizmoKind == GizmoKind.Edit2DScale)
            {
                CursorManager.Dequeue(CursorStyle.Cross);
            }
            else if (eventInfo.currentGizmo != null)
            {
                GizmoEventHandler eventHandler = eventInfo.currentGizmo.GetComponent<GizmoEventHandler>();
                if (eventHandler != null && eventHandler.isMouseEnter == false)
                {
                    CursorManager.Dequeue(this.GetGizmoCursorStyle(eventInfo));
                }
            }
            // Picks the selectable object under the mouse now, so it receives a precise
            // pointer-enter once the drag ends.
            PointerEventData evtData = new PointerEventData(EventSystem.current);
            evtData.position = Input.mousePosition;
            var obj = PreciseSelectionManager.Instance.GetPickedGameObject(TagLayerManager.Instance.SelectableLayerBinary, evtData.position);
            if (obj != null)
            {
                PPTMouseEventHandler handler = obj.GetComponent<PPTMouseEventHandler>();
                if(handler != null)
                {
                    handler.OnPointerEnterPrecisely(evtData);
                }
            }
           
        }

        /// <summary>
        /// When a gizmo becomes non-interactable, its cursor is removed. Becoming interactable
        /// again pushes nothing until the next enter.
        /// </summary>
        void OnGMouseInteractable(bool interactable, GizmoEventInfo eventInfo)
        {
            if (interactable == false)
            {
                var gizmoStyle = this.GetGizmoCursorStyle(eventInfo);
                CursorManager.Dequeue(gizmoStyle);
            }
        }

        /// <summary>
        /// While a gizmo is pressed or being dragged, leaving it keeps the cursor; OnGMouseEndDrag
        /// takes it off later.
        /// </summary>
        void OnGMouseExit(GizmoEventInfo eventInfo)
        {
            bool isOnOperating = false;
            if (eventInfo.currentGizmo != null)
            {
                GizmoEventHandler eventHandler = eventInfo.currentGizmo.GetComponent<GizmoEventHandler>();
                if (eventHandler != null && (eventHandler.isDraging || eventHandler.isMouseDown))
                {
                    isOnOperating = true;
                }
            }
            if (!isOnOperating)
            {
                var gizmoStyle = this.GetGizmoCursorStyle(eventInfo);
                CursorManager.Dequeue(gizmoStyle);
            }
        }


        #endregion
        #region 多语言

        /// <summary>
        /// Subscribed in Initialize and removed in Release; it has no body.
        /// </summary>
        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Called when gizmos attach. Null entries and null gizmo objects are skipped by the
        /// null-conditional accesses.
        /// </summary>
        void SetGameObjectTips(List<Gizmo2DControlInfo> gizmo2DControlObjs)
        {
            if (gizmo2DControlObjs != null)
            {
                for (int i = 0; i < gizmo2DControlObjs.Count; i++)
                {
                    Canvas gizmoCanvas = gizmo2DControlObjs[i]?.gizmoObj?.GetComponent<Canvas>();
                    if (gizmoCanvas != null)
                    {
                        // Sorting order 1 draws this canvas above canvases with a lower order in
                        // the same sorting layer.
                        gizmoCanvas.sortingOrder = 1;
                    }

                    MonGizmoScript monGizmoScript = gizmo2DControlObjs[i]?.gizmoObj?.GetComponentInChildren<MonGizmoScript>();
                    if (monGizmoScript != null)
                    {
                        // Each handle part gets a hover tip keyed by its tip id, anchored
                        // middle-left. A missing part passes null as the target.
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.MoveStep?.gameObject, "Tip_MoveStep", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.MoveStepLeft?.gameObject, "Tip_MoveStepLeft", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.MoveStepRight?.gameObject, "Tip_MoveStepRight", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByXAxis?.gameObject, "Tip_RotateByXAxis", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByXAxisUp?.gameObject, "Tip_RotateByXAxisUp", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByXAxisDown?.gameObject, "Tip_RotateByXAxisDown", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByYAxis?.gameObject, "Tip_RotateByYAxis", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByYAxisUp?.gameObject, "Tip_RotateByYAxisUp", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByYAxisDown?.gameObject, "Tip_RotateByYAxisDown", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByZAxis?.gameObject, "Tip_RotateByZAxis", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByZAxisLeft?.gameObject, "Tip_RotateByZAxisLeft", TextAnchor.MiddleLeft, true);
                        MouseHoverMultilanguageTip.AddMouseHoverTip(monGizmoScript.GizmoComponent.RotateByZAxisRight?.gameObject, "Tip_RotateByZAxisRight", TextAnchor.MiddleLeft, true);
                    }
                }
            }
        }
        #endregion
    }
}
