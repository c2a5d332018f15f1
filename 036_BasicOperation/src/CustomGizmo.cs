/*
 * Turns pointer events on 2D gizmo handles into move, rotate and scale operations on the
 * controlled objects, and republishes their progress through the public events. On mouse down it
 * finds the MonGizmoScript on the handle's parent and its ControlObject. It maps the gizmo kind to
 * a control type, builds a fresh behaviour plus a matching info record, and hands the info to the
 * behaviour. Drag and up reuse those two fields, so a down on a gizmo must come first; up then
 * clears them. Non-2D scale balls go to a ScalerHandler instead. After processed drags, on render
 * and on release, the handle set is reattached whenever the controlled objects change by count or
 * instance ID.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections.Generic;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;

namespace BasicOperation
{
    /// <summary>
    /// Receives the OnGMouse* callbacks as overrides of Gizmo. It also reports itself as
    /// GizmoType.Custom, and as ready for manipulation only while a press that began on a handle is
    /// held.
    /// </summary>
    public class CustomGizmo : Gizmo
    {


        #region Inner Variable

        /// <summary>
        /// Raised once per release that had a target. It carries the gizmo kind, the scale ball
        /// index cast to a direction, and GetParentsFromControlledObjects(true). The index is -1
        /// after an earlier release unless a scale ball has been entered or pressed since.
        /// </summary>
        public delegate void ControlOverEvent(GizmoKind gizmoKind, GizmoOperateDirection operateDirection, List<GameObject> objs);

        /// <summary>
        /// Raised by OnMouseEvtMoveOverListener with the current scale ball index cast to a
        /// direction; -1 when none is set.
        /// </summary>
        public delegate void GameObjectsMoveOverEvent(GizmoOperateDirection operateDirection);

        /// <summary>
        /// Raised once per OnMoveing callback from a move behaviour, with the object that behaviour
        /// reports.
        /// </summary>
        public delegate void GameObjectsMoveEvent(GameObject obj);

        /// <summary>
        /// Receives the before and after positions exactly as the move behaviour's up callback
        /// passes them to OnEndMove.
        /// </summary>
        public delegate void GameObjectsMoveEndEvent(GameObject obj, Vector3 preLocation, Vector3 afterLocatione);

        /// <summary>
        /// Raised from RedrawAllHandles with listControlObjects, right after the gizmo has been
        /// reattached to a changed, non-empty set.
        /// </summary>
        public delegate void GameObjectsSelectedEvent(List<GameObject> gameObjectList);

        /// <summary>
        /// Raised from OnStartScale, but only while _gizmoInfo is a ScaleGizmoInfo, that is on the
        /// 2D scale ball path.
        /// </summary>
        public delegate void GameObjectsStartScaleEvent(GameObject obj, Vector3 prevScale, Vector3 afterScale, GizmoOperateDirection dragDirection);

        /// <summary>
        /// OnScaling passes Vector3 scales here; Unity's implicit Vector3-to-Vector2 conversion
        /// drops z, so (2,3,5) arrives as (2,3).
        /// </summary>
        public delegate void GameObjectsScaleEvent(GameObject obj, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection dragDirection);

        /// <summary>
        /// Called once per controlled object on every 2D scale drag frame, and the result is stored
        /// in prevScaleInfos at the same index before the behaviour runs.
        /// </summary>
        public delegate PrevScaleInfo PrevGameObjectsScaleEvent(GameObject obj, GizmoOperateDirection dragDirection);

        public delegate void GameObjectsRotateEvent(GameObject obj);

        /// <summary>
        /// 操作之后执行
        /// </summary>
        public UnityAction doSnapShot;

        //操作结束事件
        public event ControlOverEvent OnControlOver;

        public event GameObjectsMoveOverEvent OnGameObjectsMoveOver;

        /// <summary>
        /// 移动之后的处理
        /// </summary>
        public event GameObjectsMoveEvent OnGameObjectsMove;

        /// <summary>
        /// 移动事件结束
        /// </summary>
        public event GameObjectsMoveEndEvent OnGameObjectsMoveEnd;

        public event GameObjectsSelectedEvent OnGameObjectsSelected;

        public event GameObjectsStartScaleEvent OnGameObjectsStartScale;

        public event GameObjectsScaleEvent OnGameObjectsScale;

        /// <summary>
        /// As a multicast delegate with a return value, only the result of the last attached
        /// handler ends up stored when several are subscribed.
        /// </summary>
        public event PrevGameObjectsScaleEvent OnPrevGameObjectsScale;

        public event GameObjectsRotateEvent OnGameObjectsRotate;
        
        #endregion

        


        /// <summary>
        /// Created in Start with a reference to this gizmo, and used for Scaleball presses whose
        /// MonGizmoScript is not Type2D.
        /// </summary>
        private ScalerHandler _scalerHandler;

        private bool _isCtrlKeyDown = false; // 是否选好物体，并按下ctrl键

        private bool _isDragCornorsGizmo = false;                           // 是否拖动顶点

        /// <summary>
        /// Set at the end of a mouse down that hit a gizmo, and cleared first thing on mouse up.
        /// Drags arriving without such a down return early and do nothing.
        /// </summary>
        private bool _hasInitWhenMouseDown = false;

        /// <summary>
        /// Filled in OnEnable, which Unity runs before Start, so Start and the event handlers can
        /// use it without a null check.
        /// </summary>
        private EasyGizmoManager _easyGizmoManager;

        /// <summary>
        /// Last captured copy of the controlled objects, paired with _ctrlObjectIds.
        /// IsControlObjectsChange replaces it rather than mutating it, because it is handed out
        /// through OnGameObjectsSelected.
        /// </summary>
        private List<GameObject> listControlObjects = new List<GameObject>();

        /// <summary>
        /// Index into the MonGizmoScript's TwoDScaleballSet, read as a GizmoOperateDirection by
        /// casting. For example, the ball at list index 3 becomes (GizmoOperateDirection)3. The
        /// value -1 means no ball is selected.
        /// </summary>
        private int _curScaleBallIndex = -1;


        /// <summary>
        /// Behaviour built for the current press. It exists from OnGMouseDown to OnGMouseUp and
        /// receives the drag and up calls; it is null outside that window.
        /// </summary>
        private IGizmoBehaviour _gizmoBehaviour = null;
        
        /// <summary>
        /// Info record shared with _gizmoBehaviour for the whole press. Drag handlers update it in
        /// place instead of rebuilding it, and the scale callbacks read the operate direction from
        /// it.
        /// </summary>
        private GizmoInfo _gizmoInfo = null;

        //是否面向相机
        private bool isCurrentFacedWithCam = true;

        /// <summary>
        /// Set by OnGMouseBeginDrag. On release it decides whether an EndDrag trigger is sent
        /// before the Up trigger, and it is then cleared.
        /// </summary>
        private bool _isDrag = false;

        /// <summary>  点击选中操作，也分一次选中和不为一次选中的问题 */
        public static bool isEnterScaleBall = false;

        private bool isSelectedChange;

        /// <summary>
        /// MonGizmoScript on the parent of the last entered or pressed handle. Mouse up reads
        /// ControlObject and the operate gizmo type from it.
        /// </summary>
        private MonGizmoScript _gizmoScript;

        /// <summary>
        /// OnDisable checks this: when it is set, it turns off PreciseMouseEventManager dragging
        /// and then clears it.
        /// </summary>
        public GameObject LastSelectObject
        {
            get
            {
                return _lastSelectObject;
            }

            set
            {
                _lastSelectObject = value;
            }
        }

        private GameObject _lastSelectObject = null;

        public bool IsSelectedChange
        {
            get
            {
                return isSelectedChange;
            }

            set
            {
                isSelectedChange = value;
            }
        }

        /// <summary>
        /// Parent GameObject of the handle under the pointer, which carries the MonGizmoScript.
        /// </summary>
        private GameObject _currGizmo;

        private MouseEventHandler mouseEventGandler = null;

        /// <summary>
        /// Instance IDs of listControlObjects. An empty list makes the next change check treat any
        /// non-empty selection as new. OnDisable clears it so that re-enabling reattaches.
        /// </summary>
        private List<int> _ctrlObjectIds = new List<int>();

        /// <summary>
        /// This flag and the next one are both set on mouse down and both cleared by Update on any
        /// frame where the button is not held.
        /// </summary>
        private bool _isCameraLookRotationCircleSelected;

        private bool _isRotationSphereSelected;

        /// <summary>
        /// ControlObject of the pressed gizmo. Null means no operation is running, so drag returns
        /// at once and up takes the short path that only fires the triggers.
        /// </summary>
        private GameObject _targetObj;

        /// <summary>
        /// Remembers which target the camera-facing test was last run for, so IsFacedWithCamera
        /// runs once per new target instead of on every drag frame.
        /// </summary>
        private GameObject _lastTargetObj;

        /// <summary>
        /// Both flags are set together on mouse down, so this is true from a press on a handle
        /// until the first frame after release.
        /// </summary>
        public override bool IsReadyForObjectManipulation()
        {
            return _isRotationSphereSelected || _isCameraLookRotationCircleSelected;
        }

        public override GizmoType GetGizmoType()
        {
            return GizmoType.Custom;
        }

        /// <summary>
        /// Shows the gizmo and re-enables any MouseEventHandler on the objects already under
        /// control when this component is turned back on.
        /// </summary>
        private void OnEnable()
        {
            _easyGizmoManager = MonoSingletonBase<EasyGizmoManager>.Instance;
            _easyGizmoManager.ShowGizmo(true);
            if (ControlledObjects != null)
            {
                foreach (GameObject obj in ControlledObjects)
                {
                    if (obj.GetComponent<MouseEventHandler>())
                    {
                        obj.GetComponent<MouseEventHandler>().enabled = true;
                    }
                }
            }
        }

        private void Start()
        {
            base.Start();
            _easyGizmoManager.ShowGizmo(true);
            // The handler keeps this gizmo so it can run the non-2D scale operations on its
            // behalf.
            _scalerHandler = new ScalerHandler(this);
            // Hooks this gizmo into GizmoEventHandler; mouse enter also reads the static
            // GizmoEventHandler.IsUnderControl.
            GizmoEventHandler.BindEventAction(this);
            // A static event, so the subscription is shared across instances; it routes move-over
            // notifications to OnMouseEvtMoveOverListener.
            MouseEventHandler.OnMouseEvtMoveOver += OnMouseEvtMoveOverListener;
        }

        protected override void Update()
        {
            base.Update();
            // Only the not-pressed branch does anything: it drops the ready flags as soon as the
            // button is up, even before OnGMouseUp runs.
            if (_mouse.IsMouseButtonDown)
            {
            }
            else
            {
                _isCameraLookRotationCircleSelected = false;
                _isRotationSphereSelected = false;
            }
        }

        private void OnDisable()
        {
            // Undoes selection state on disable: drag mode, cached IDs, the editor selection, and
            // all gizmos.
            if (LastSelectObject != null)
            {
                PreciseMouseEventManager.Instance.EventHandlerDragEnabled = false;
                LastSelectObject = null;
            }

            if (_ctrlObjectIds != null)
            {
                _ctrlObjectIds.Clear();
            }

            // Clearing _ctrlObjectIds first means the next change check after re-enabling reports
            // a change for any non-empty selection.
            MonoSingletonBase<EditorObjectSelection>.Instance.ClearSelection(true);
            _easyGizmoManager.ClearGizmos();
        }

        public override void OnGMouseEnter(GizmoEventInfo eventInfo)
        {
            // The Enter trigger goes to OperationManager before the null check, so it fires even
            // when no concrete handle was hit.
            OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Enter);

            if (eventInfo.currentGizmo == null)
            {
                return;
            }

            // Handles are children of the object carrying MonGizmoScript, so the parent is taken
            // here and on mouse down.
            _currGizmo = eventInfo.currentGizmo.transform.parent.gameObject;
            _gizmoScript = _currGizmo.GetComponent<MonGizmoScript>();

            switch (eventInfo.gizmoKind)
            {
                case GizmoKind.RotateByZAxis:
                    {
                        break;
                    }
                case GizmoKind.RotateByYAxis:
                    {
                        break;
                    }
                case GizmoKind.MoveStep:
                    {
                        break;
                    }
                case GizmoKind.Scaleball:
                    {
                        // While a control is in progress the index is left alone, so passing over
                        // another ball mid-drag does not change the active direction.
                        if (!GizmoEventHandler.IsUnderControl)
                        {
                            List<GameObject> scaleList = _gizmoScript.GizmoComponent.TwoDScaleballSet;
                            if (scaleList == null)
                            {
                                break;
                            }

                            // If the handle is not in the set, the previous index is kept
                            // unchanged.
                            if (scaleList.Count > 0 && scaleList.Contains(eventInfo.currentGizmo))
                            {
                                _curScaleBallIndex = scaleList.IndexOf(eventInfo.currentGizmo);
                            }
                        }
                        isEnterScaleBall = true;
                        break;
                    }
                case GizmoKind.None:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        public override void OnGMouseDown(GizmoEventInfo eventInfo)
        {
            // Mouse down builds the state that drag and up depend on: target, behaviour, info
            // record, and the _hasInitWhenMouseDown flag.
            OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Down);
            if (eventInfo.currentGizmo == null)
            {
                return;
            }

            _currGizmo = eventInfo.currentGizmo.transform.parent.gameObject;
            _gizmoScript = _currGizmo.GetComponent<MonGizmoScript>();
            _targetObj = _gizmoScript.ControlObject;

            // Animations on every controlled object are stopped for the operation; mouse up plays
            // them again on the objects captured here.
            DynamicAnimationUtility.StopAnimation(ControlledObjects.ToArray());
            // Narrows the visible gizmos to the kind that was pressed, for the target; mouse up
            // shows all gizmos again with kind None.
            _easyGizmoManager.ShowGizmoByKind(eventInfo.gizmoKind, _targetObj);

            _isCameraLookRotationCircleSelected = true;
            _isRotationSphereSelected = true;

            // Must run before CreateGizmoBehaviour, which chooses the class from the result. For
            // Scaleball it reads _curScaleBallIndex as set by mouse enter, since the reassignment
            // further down comes later.
            GizmoControlType controlType = GetControlType(eventInfo);

            // A new behaviour is built on every press, so listeners added inside the factory never
            // pile up on one instance. None and unlisted kinds produce null.
            this._gizmoBehaviour = CreateGizmoBehaviour(eventInfo.gizmoKind, controlType, _gizmoScript.GetObjectType());

            switch (eventInfo.gizmoKind)
            {
                case GizmoKind.RotateByXAxis:
                    {
                        // The rotation guide gets the new target and a reset ring before the
                        // behaviour starts.
                        if (HandlerManager.Instance.RotHandler != null)
                        {
                            HandlerManager.Instance.RotHandler.Target = _targetObj;
                            HandlerManager.Instance.RotHandler.ResetRHRingGuide();
                        }
                        // Axis rotation needs the full info record with mouse positions and
                        // deltas. The shortcut kinds below only carry a direction and the addAngle
                        // flag.
                        this._gizmoInfo = GetRotateGizmoInfo(eventInfo, _targetObj, controlType, GIZMOROTDIR.Right);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByXAxisDown:
                    {
                        // Up kinds pass addAngle true and Down kinds false. For Z, Left passes
                        // true and Right false.
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Right, false);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByXAxisUp:
                    {
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Right, true);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByYAxis:
                    {
                        if (HandlerManager.Instance.RotHandler != null)
                        {
                            HandlerManager.Instance.RotHandler.Target = _targetObj;
                            HandlerManager.Instance.RotHandler.ResetRHRingGuide();
                        }
                        this._gizmoInfo = GetRotateGizmoInfo(eventInfo, _targetObj, controlType, GIZMOROTDIR.Up);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByYAxisDown:
                    {
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Up, false);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByYAxisUp:
                    {
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Up, true);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByZAxis:
                    {                
                        this._gizmoInfo = GetRotateGizmoInfo(eventInfo, _targetObj, controlType, GIZMOROTDIR.Forward);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByZAxisLeft:
                    {
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Forward, true);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.RotateByZAxisRight:
                    {
                        this._gizmoInfo = GetShortcutRotateGizmoInfo(_targetObj, controlType, GIZMOROTDIR.Forward, false);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.MoveStep:
                    {
                        if (HandlerManager.Instance.TransHandler != null)
                        {
                            // The translation guide is anchored at the target before the move
                            // starts, and hidden again on mouse up.
                            HandlerManager.Instance.TransHandler.Target = _targetObj;
                            HandlerManager.Instance.TransHandler.SetTransLineGuideStartPoint();
                        }

                        // Free move uses the base GizmoInfo; the screen bounds depend on the
                        // single2DGizmo setting.
                        GizmoInfo moveGizmoInfo = new GizmoInfo()
                        {
                            controlObj = _targetObj,
                            allObjs = ControlledObjects.ToArray(),
                            camera = _camera,
                            controlType = controlType
                        };
                        moveGizmoInfo.screenBounds = CalcScreenBounds(moveGizmoInfo.allObjs, _targetObj);
                        this._gizmoInfo = moveGizmoInfo;
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.MoveStepLeft:
                    {
                        // Left passes forward false and Right passes true; the screen point comes
                        // from the MoveStep rect.
                        this._gizmoInfo = GetShortcutAxisMoveGizmoInfo(eventInfo, controlType, false);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.MoveStepRight:
                    {
                        this._gizmoInfo = GetShortcutAxisMoveGizmoInfo(eventInfo, controlType, true);
                        this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        break;
                    }
                case GizmoKind.Scaleball:
                    {
                        // Only Type2D gizmos use the behaviour path; any other type is handled
                        // entirely by ScalerHandler.
                        if (_gizmoScript.GetOperateGizmoType() == OperateGizmoTypes.Type2D)
                        {
                            List<GameObject> list = _gizmoScript.GizmoComponent.TwoDScaleballSet;
                            // Recomputed from the pressed ball, so the direction matches the press
                            // even if the hover index was stale.
                            _curScaleBallIndex = list.IndexOf(eventInfo.currentGizmo);

                            ScaleGizmoInfo scaleGizmoInfo = new ScaleGizmoInfo()
                            {
                                controlObj = _targetObj,
                                allObjs = ControlledObjects.ToArray(),
                                camera = _camera,
                                controlType = controlType
                            };
                            scaleGizmoInfo.screenBounds = CalcScreenBounds(scaleGizmoInfo.allObjs, _targetObj);
                            // The direction is the list index cast. For example, index 0 becomes
                            // (GizmoOperateDirection)0, whichever member has that value.
                            scaleGizmoInfo.operateDirection = (GizmoOperateDirection)_curScaleBallIndex;
                            // One slot per captured object, in the same order as allObjs. Each
                            // drag frame fills the slots through OnPrevGameObjectsScale.
                            scaleGizmoInfo.prevScaleInfos = new PrevScaleInfo[scaleGizmoInfo.allObjs.Length];
                            // Assigned before OnMouseDownEvent so that OnStartScale, if the
                            // behaviour calls it, already finds a ScaleGizmoInfo to read the
                            // direction from.
                            this._gizmoInfo = scaleGizmoInfo;
                            this._gizmoBehaviour.OnMouseDownEvent(this._gizmoInfo);
                        }
                        else
                        {
                            _scalerHandler.OnGMouseDown(eventInfo);
                        }
                        break;
                    }
                case GizmoKind.None:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            _hasInitWhenMouseDown = true;
            // OperationManager dragging stays off for the whole gizmo operation and is turned back
            // on in OnGMouseUp.
            OperationManager.Instance.DragEnabled = false;
        }

        public override void OnGMouseDrag(GizmoEventInfo eventInfo)
        {
            OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Drag);
            if (_targetObj == null)
            {
                return;
            }

            if (this._lastTargetObj != this._targetObj)
            {
                this._lastTargetObj = _targetObj;
                // Computed only when the target differs from the last one the facing test ran for;
                // the rotate cases pass the result on.
                isCurrentFacedWithCam = CameraManager.Instance.IsFacedWithCamera(_camera, _targetObj.transform.forward);
            }
            
            float xMove = eventInfo.XMove;
            float yMove = eventInfo.YMove;

            // Frames with no pointer movement are dropped before any behaviour is called.
            if (xMove == 0 && yMove == 0)
            {
                return;
            }

            // Guards against drags with no matching down, such as one that started off a gizmo,
            // where the info record and behaviour would be missing.
            if (!_hasInitWhenMouseDown)
            {
                return;
            }

            switch (eventInfo.gizmoKind)
            {
                case GizmoKind.RotateByXAxis:
                case GizmoKind.RotateByYAxis:
                case GizmoKind.RotateByZAxis:
                    {
                        // The record from mouse down is updated in place with this frame's
                        // positions and deltas. The behaviour may change isCurrentFacedWithCam,
                        // which is read back for later frames and for the next rotate record.
                        RotateGizmoInfo rotateGizmoInfo = this._gizmoInfo as RotateGizmoInfo;
                        rotateGizmoInfo.prevMousePos = eventInfo.prevPos;
                        rotateGizmoInfo.nowMousePos = eventInfo.nowPos;
                        rotateGizmoInfo.xMove = xMove;
                        rotateGizmoInfo.yMove = yMove;
                        rotateGizmoInfo.isCurrentFacedWithCam = isCurrentFacedWithCam;
                        _gizmoBehaviour.OnMouseDragEvent(_gizmoInfo);
                        isCurrentFacedWithCam = rotateGizmoInfo.isCurrentFacedWithCam;
                        break;
                    }
                case GizmoKind.RotateByXAxisUp:
                case GizmoKind.RotateByXAxisDown:
                case GizmoKind.RotateByYAxisUp:
                case GizmoKind.RotateByYAxisDown:
                case GizmoKind.RotateByZAxisLeft:
                case GizmoKind.RotateByZAxisRight:
                case GizmoKind.MoveStepLeft:
                case GizmoKind.MoveStepRight:
                    {
                        // Shortcut kinds pass the record built at mouse down unchanged; this
                        // frame's deltas are not copied into it.
                        _gizmoBehaviour.OnMouseDragEvent(_gizmoInfo);
                        break;
                    }
                case GizmoKind.MoveStep:
                    {
                        // Only vertical movement drives a free move; for example, xMove 5 with
                        // yMove 0 skips the behaviour for that frame.
                        if (yMove == 0)
                        {
                            break;
                        }
                        _gizmoBehaviour.OnMouseDragEvent(_gizmoInfo);
                        break;
                    }
                case GizmoKind.Scaleball:
                    {
                        if (_gizmoScript.GetOperateGizmoType() == OperateGizmoTypes.Type2D)
                        {
                            ScaleGizmoInfo scaleGizmoInfo = this._gizmoInfo as ScaleGizmoInfo;
                            // Without a subscriber the prevScaleInfos slots stay null when the
                            // behaviour reads them.
                            if (OnPrevGameObjectsScale != null)
                            {
                                for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
                                {
                                    scaleGizmoInfo.prevScaleInfos[i] = OnPrevGameObjectsScale(scaleGizmoInfo.allObjs[i],
                                        scaleGizmoInfo.operateDirection);
                                }
                            }
                            _gizmoBehaviour.OnMouseDragEvent(scaleGizmoInfo);
                        }
                        else
                        {
                            _scalerHandler.OnGMouseDrag(eventInfo);
                        }
                        break;
                    }
                case GizmoKind.None:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            
            // Runs only for frames that passed the early returns. It picks up selection changes
            // made by the operation.
            RedrawAllHandles();
        }

        public override void OnGMouseBeginDrag(GizmoEventInfo eventInfo)
        {
            // Set before the trigger, so a later mouse up knows to send EndDrag.
            _isDrag = true;
            OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.BeginDrag);
            base.OnGMouseBeginDrag(eventInfo);
        }

        public override void OnGMouseUp(GizmoEventInfo eventInfo)
        {
            // Cleared before anything else, so drag events arriving after the release are ignored.
            _hasInitWhenMouseDown = false;
            // No operation ran, so only the drag-end and up triggers are forwarded, in that order.
            if (_targetObj == null)
            {
                if (_isDrag)
                {
                    OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.EndDrag);
                }
                _isDrag = false;
                OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Up);
            } 
            else
            {
                this._isDragCornorsGizmo = false;
                // The target is read again from the gizmo script before the release is processed;
                // it is set to null at the end of this branch.
                _targetObj = _gizmoScript.ControlObject;

                Vector3 preLocation = Vector3.zero,
                    afterLocatione = Vector3.zero;

                switch(eventInfo.gizmoKind)
                {
                    // Every behaviour-driven kind finishes through OnMouseUpEvent on the record
                    // from mouse down. The null check covers kinds whose factory returned nothing.
                    case GizmoKind.RotateByXAxis:
                    case GizmoKind.RotateByYAxis:
                    case GizmoKind.RotateByZAxis:
                        {
                            if (_gizmoBehaviour != null)
                            {
                                _gizmoBehaviour.OnMouseUpEvent(this._gizmoInfo);
                            }
                            break;
                        }
                    case GizmoKind.RotateByXAxisUp:
                    case GizmoKind.RotateByXAxisDown:
                    case GizmoKind.RotateByYAxisUp:
                    case GizmoKind.RotateByYAxisDown:
                    case GizmoKind.RotateByZAxisLeft:
                    case GizmoKind.RotateByZAxisRight:
                    case GizmoKind.MoveStepLeft:
                    case GizmoKind.MoveStepRight:
                        {
                            if (_gizmoBehaviour != null)
                            {
                                _gizmoBehaviour.OnMouseUpEvent(this._gizmoInfo);
                            }
                            break;
                        }
                    case GizmoKind.MoveStep:
                        {
                            // Hides the translation guide that was anchored on mouse down; the
                            // null-conditional skips this when there is no TransHandler.
                            HandlerManager.Instance.TransHandler?.EnableTransLineGuide(false);
                            if (_gizmoBehaviour != null)
                            {
                                _gizmoBehaviour.OnMouseUpEvent(this._gizmoInfo);
                            }
                            break;
                        }
                    case GizmoKind.Scaleball:
                        {
                            // Branches the same way as mouse down and drag, so the same handler
                            // sees the up as saw the down.
                            if (_gizmoScript.GetOperateGizmoType() == OperateGizmoTypes.Type2D)
                            {
                                if (_gizmoBehaviour != null)
                                {
                                    _gizmoBehaviour.OnMouseUpEvent(this._gizmoInfo);
                                }
                            }
                            else
                            {
                                _scalerHandler.OnGMouseUp(eventInfo);
                            }
                            break;
                        }
                    case GizmoKind.None:
                        {
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
                // Uses the object set captured at mouse down, not the current selection. Kinds
                // that built no info fall back to the current controlled objects.
                DynamicAnimationUtility.PlayAnimation(_gizmoInfo?.allObjs ?? ControlledObjects.ToArray());
                // Cleared after the up call and the animation restart, so the next press starts
                // from an empty state and a stray drag finds no stale record.
                _gizmoBehaviour = null;
                _gizmoInfo = null;

                if (OnControlOver != null)
                {
                    // Sent after the behaviour has finished, but before the index reset below, so
                    // listeners still see the direction of this press.
                    OnControlOver(eventInfo.gizmoKind, (GizmoOperateDirection)_curScaleBallIndex, GetParentsFromControlledObjects(true));
                }

                OperationManager.Instance.DragEnabled = true;
                // Reset here, so move-over and later control-over events report -1 until a scale
                // ball is entered or pressed again.
                _curScaleBallIndex = -1;

                // Reattaches the gizmo if the operation changed the controlled set.
                RedrawAllHandles();

                _easyGizmoManager.ShowGizmo(true);
                // Shows the full gizmo again after mouse down narrowed it to the pressed kind.
                _easyGizmoManager.ShowGizmoByKind(GizmoKind.None);

                if (doSnapShot != null)
                {
                    // The snapshot callback runs after the release has been reported and the
                    // gizmos restored.
                    doSnapShot();
                }

                if (_isDrag)
                {
                    // Same trigger order as the no-target branch: EndDrag when a drag began, then
                    // Up.
                    OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.EndDrag);
                }
                _isDrag = false;
                OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Up);
                // Nulling the target marks the operation as finished, so a drag that arrives late
                // returns early.
                _targetObj = null;
            }
        }

        public override void OnGMouseExit(GizmoEventInfo eventInfo)
        {
            // Exit only forwards the trigger; hover state such as the scale ball index is kept.
            OperationManager.Instance.On2DEventTrigger(eventInfo.gizmoKind, GizmoEventType.Exit);
        }

        public void OnMouseEvtMoveOverListener()
        {
            if (OnGameObjectsMoveOver != null)
            {
                // Forwards MouseEventHandler's move-over notice with the current scale ball index
                // cast to a direction; -1 when none is active.
                OnGameObjectsMoveOver((GizmoOperateDirection) _curScaleBallIndex);
            }
        }

        protected override void OnRenderObject()
        {
            // Unity calls OnRenderObject once for each rendering camera. Filtering to the editor
            // camera does the base drawing and the change check once per frame for that view.
            if (UnityEngine.Camera.current != EditorCamera.Instance.Camera)
            {
                return;
            }

            base.OnRenderObject();
            RedrawAllHandles();
        }

        private void RedrawAllHandles()
        {
            //调试发现，使用外部Reset的方式，顺序不好确定。当此时reset了一个新member的时候,计算平均中心是错的。
            //不会实时更新平均中心；所以这里，在绘制平均中心点之前，再检查一下，如果不对马上重算一下。

            if (!OperationManager.Instance.ShowSelectionGizmo)
            {
                return;
            }
            // Reattaches only when the set changed and is still non-empty. When the selection
            // empties, the check records the empty set but leaves the old attachment and raises no
            // event.
            if (IsControlObjectsChange() && listControlObjects != null && listControlObjects.Count > 0)
            {              
                _easyGizmoManager.Attach2Target(listControlObjects, false);
                if (OnGameObjectsSelected != null)
                {
                    OnGameObjectsSelected(listControlObjects);
                }
            }
        }

        /// <summary>
        /// Reports a change when the count differs, or when any current instance ID is missing from
        /// the stored list, and stores the new snapshot in that case. Order is ignored. For
        /// example, stored {10,20} against current {20,10} is no change, while {10,30} or {10} is a
        /// change.
        /// </summary>
        private bool IsControlObjectsChange()
        {
            bool isChange = false;

            IEnumerable<GameObject> ctlObjs = ControlledObjects;

            if (ctlObjs != null)
            {
                // Both lists come from pools and are released before returning, so only the new
                // List copies are kept in the fields.
                List<GameObject> newCtlObjs = ListPool<GameObject>.Get();
                newCtlObjs.AddRange(ctlObjs);

                // An empty ID list is the first capture, or follows OnDisable or an empty
                // selection. Any non-empty set is then recorded and reported.
                if (_ctrlObjectIds != null && _ctrlObjectIds.Count == 0)
                {
                    if (newCtlObjs != null && newCtlObjs.Count > 0)
                    {
                        for (int i = 0; i < newCtlObjs.Count; i++)
                        {
                            _ctrlObjectIds.Add(newCtlObjs[i].GetInstanceID());
                        }
                        listControlObjects = new List<GameObject>(newCtlObjs);
                        isChange = true;
                    }
                }
                else
                {
                    List<int> newIds = ListPool<int>.Get();
                    if (newCtlObjs != null)
                    {
                        for (int i = 0; i < newCtlObjs.Count; i++)
                        {
                            newIds.Add(newCtlObjs[i].GetInstanceID());
                        }
                        // A change in size alone forces a new snapshot, even if every current ID
                        // is among the stored ones.
                        if (newCtlObjs.Count != listControlObjects.Count)
                        {
                            _ctrlObjectIds = new List<int>(newIds);
                            listControlObjects = new List<GameObject>(newCtlObjs);
                            isChange = true;
                        }
                        if (newIds != null)
                        {
                            // Checks membership one way only, current IDs against stored ones.
                            // With equal counts, stored {10,20} against current {10,10} reports no
                            // change.
                            for (int i = 0; i < newIds.Count; i++)
                            {
                                if (_ctrlObjectIds != null && !_ctrlObjectIds.Contains(newIds[i]))
                                {
                                    _ctrlObjectIds = new List<int>(newIds);
                                    listControlObjects = new List<GameObject>(newCtlObjs);
                                    isChange = true;
                                    break;
                                }
                            }
                        } 
                    }
                    ListPool<int>.Release(newIds);
                }

                ListPool<GameObject>.Release(newCtlObjs);
            }

            return isChange;
        }

        private GizmoControlType GetControlType(GizmoEventInfo eventInfo)
        {
            // XAxis is the fallback for kinds without a case and for scale directions that set
            // nothing.
            GizmoControlType controlType = GizmoControlType.XAxis;

            switch (eventInfo.gizmoKind)
            {
                case GizmoKind.RotateByYAxis:
                case GizmoKind.RotateByYAxisUp:
                case GizmoKind.RotateByYAxisDown:
                {
                    controlType = GizmoControlType.YAxis;
                    break;
                }
                case GizmoKind.RotateByXAxis:
                case GizmoKind.RotateByXAxisUp:
                case GizmoKind.RotateByXAxisDown:
                    {
                        controlType = GizmoControlType.XAxis;
                        break;
                    }
                case GizmoKind.RotateByZAxis:
                case GizmoKind.RotateByZAxisLeft:
                case GizmoKind.RotateByZAxisRight:
                {
                    controlType = GizmoControlType.ZAxis;
                    break;
                }
                case GizmoKind.Scaleball:
                    {
                        // Corner balls scale in the XY plane, top and bottom balls along Y, and
                        // side balls along X. Forward, backward and -1 keep the XAxis fallback.
                        switch ((GizmoOperateDirection)this._curScaleBallIndex)
                        {
                            case GizmoOperateDirection.UpperLeft:
                            case GizmoOperateDirection.UpperRight:
                            case GizmoOperateDirection.LowerLeft:
                            case GizmoOperateDirection.LowerRight:
                            {
                                controlType = GizmoControlType.XYPanel;
                                break;
                            }
                            case GizmoOperateDirection.UpperCenter:
                            case GizmoOperateDirection.LowerCenter:
                            {
                                controlType = GizmoControlType.YAxis;
                                break;
                            }
                            case GizmoOperateDirection.MiddleLeft:
                            case GizmoOperateDirection.MiddleRight:
                            {
                                controlType = GizmoControlType.XAxis;
                                break;
                            }
                            case GizmoOperateDirection.MiddleForward:
                            case GizmoOperateDirection.MiddleBackward:
                                break;
                        }
                        break;
                    }
                case GizmoKind.MoveStep:
                case GizmoKind.MoveStepLeft:
                case GizmoKind.MoveStepRight:
                    {
                        // Every move kind maps to ZAxis, so the factory builds AxisMove for free
                        // moves.
                        controlType = GizmoControlType.ZAxis;
                        break;
                    }
            }

            return controlType;
        }

        /// <summary>
        /// Picks a behaviour class from the kind and control type, then wires its down, drag and up
        /// callbacks to this class's start, during and end handlers for that operation.
        /// </summary>
        private IGizmoBehaviour CreateGizmoBehaviour(GizmoKind gizmoKind, GizmoControlType controlType, ObjectType objectType)
        {
            IGizmoBehaviour giz = null;
            switch (gizmoKind)
            {
                case GizmoKind.None:
                    break;
                case GizmoKind.RotateByXAxis:
                case GizmoKind.RotateByYAxis:
                case GizmoKind.RotateByZAxis:
                    {
                        switch (controlType)
                        {
                            case GizmoControlType.XAxis:
                            case GizmoControlType.YAxis:
                            case GizmoControlType.ZAxis:
                                {
                                    giz = new AxisRotate();
                                    break;
                                }
                            case GizmoControlType.XYPanel:
                            case GizmoControlType.XZPanel:
                            case GizmoControlType.YZPanel:
                                {
                                    // Returns before any listener is added; mouse down goes on to
                                    // pass its info record to the null result.
                                    LogHelper.Log("Don't support rotate by panel.", LogHelper.LogType.Warning);
                                    return null;
                                }
                            case GizmoControlType.Space:
                            {
                                giz = new AutoRotate();
                                break;
                            }
                        }
                        
                        giz.onGizmoDown.AddListener(OnStartRotate);
                        giz.onGizmoDrag.AddListener(OnRotating);
                        giz.onGizmoUp.AddListener(OnEndRotate);
                        break;
                    }
                case GizmoKind.RotateByXAxisUp:
                case GizmoKind.RotateByXAxisDown:
                case GizmoKind.RotateByYAxisUp:
                case GizmoKind.RotateByYAxisDown:
                case GizmoKind.RotateByZAxisLeft:
                case GizmoKind.RotateByZAxisRight:
                    {
                        giz = new ShortcutAxisRotate();
                        giz.onGizmoDown.AddListener(OnStartRotate);
                        giz.onGizmoDrag.AddListener(OnRotating);
                        giz.onGizmoUp.AddListener(OnEndRotate);
                        break;
                    }
                case GizmoKind.Scaleball:
                    {
                        // For Object2D the control type picks axis, panel, uniform or shortcut
                        // scaling. Every other object type uses UniformScale.
                        if (objectType == ObjectType.Object2D)
                        {
                            switch (controlType)
                            {
                                case GizmoControlType.XAxis:
                                case GizmoControlType.YAxis:
                                case GizmoControlType.ZAxis:
                                {
                                    giz = new AxisScale();
                                    break;
                                }
                                case GizmoControlType.XYPanel:
                                case GizmoControlType.XZPanel:
                                case GizmoControlType.YZPanel:
                                {
                                    giz = new PanelScale();
                                    break;
                                }
                                case GizmoControlType.Space:
                                    {
                                        giz = new UniformScale();
                                        break;
                                    }
                                case GizmoControlType.ShortcutType:
                                {
                                    giz = new ShortcutAxisScale();
                                    break;
                                }
                            }
                        } 
                        else
                        {
                            giz = new UniformScale();
                        }

                        // Scale callbacks read the operate direction back from _gizmoInfo, so they
                        // depend on mouse down assigning the record before starting the behaviour.
                        giz.onGizmoDown.AddListener(OnStartScale);
                        giz.onGizmoDrag.AddListener(OnScaling);
                        giz.onGizmoUp.AddListener(OnEndScale);
                        break;
                    }
                case GizmoKind.MoveStep:
                {
                    switch (controlType)
                    {
                        case GizmoControlType.XAxis:
                        case GizmoControlType.YAxis:
                        case GizmoControlType.ZAxis:
                        {
                            giz = new AxisMove();
                            break;
                        }
                        case GizmoControlType.XYPanel:
                        case GizmoControlType.XZPanel:
                        case GizmoControlType.YZPanel:
                        {
                            giz = new PanelMove();
                            break;
                        }
                        case GizmoControlType.Space:
                        {
                            giz = new SpaceMove();
                            break;
                        }
                    }
                    
                    // Free and shortcut moves share the same three handlers, so both report
                    // through OnGameObjectsMove and OnGameObjectsMoveEnd.
                    giz.onGizmoDown.AddListener(OnStartMove);
                    giz.onGizmoDrag.AddListener(OnMoveing);
                    giz.onGizmoUp.AddListener(OnEndMove);
                    break;
                }
                case GizmoKind.MoveStepLeft:
                case GizmoKind.MoveStepRight:
                {
                    giz = new ShortcutAxisMove();
                    giz.onGizmoDown.AddListener(OnStartMove);
                    giz.onGizmoDrag.AddListener(OnMoveing);
                    giz.onGizmoUp.AddListener(OnEndMove);
                    break;
                }
                    
            }
            return giz;
        }

        /// <summary>
        /// controlObj comes from _targetObj, while the bounds use the controlObj parameter; the
        /// callers pass _targetObj for both. The mouse fields start from the down event and drag
        /// overwrites them.
        /// </summary>
        private RotateGizmoInfo GetRotateGizmoInfo(GizmoEventInfo eventInfo, GameObject controlObj, GizmoControlType controlType, GIZMOROTDIR direction)
        {
            RotateGizmoInfo rotateGizInfo = new RotateGizmoInfo()
            {
                controlObj = _targetObj,
                allObjs = ControlledObjects.ToArray(),
                camera = _camera,
                controlType = controlType
            };
            rotateGizInfo.screenBounds = CalcScreenBounds(rotateGizInfo.allObjs, controlObj);
            rotateGizInfo.rotateDirection = direction;
            rotateGizInfo.prevMousePos = eventInfo.prevPos;
            rotateGizInfo.nowMousePos = eventInfo.nowPos;
            rotateGizInfo.xMove = eventInfo.XMove;
            rotateGizInfo.yMove = eventInfo.YMove;
            rotateGizInfo.monGizmoScript = this._gizmoScript;
            rotateGizInfo.isCurrentFacedWithCam = this.isCurrentFacedWithCam;

            return rotateGizInfo;
        }

        /// <summary>
        /// Builds a record with no mouse data; addAngle carries the step sign chosen by the caller.
        /// </summary>
        private ShortcutRotateGizmoInfo GetShortcutRotateGizmoInfo(GameObject controlObj, GizmoControlType controlType, GIZMOROTDIR direction, bool addAngle)
        {
            ShortcutRotateGizmoInfo gizInfo = new ShortcutRotateGizmoInfo()
            {
                controlObj = _targetObj,
                allObjs = ControlledObjects.ToArray(),
                camera = _camera,
                controlType = controlType
            };
            gizInfo.screenBounds = CalcScreenBounds(gizInfo.allObjs, controlObj);
            gizInfo.rotateDirection = direction;
            gizInfo.addAngle = addAngle;

            return gizInfo;
        }

        private ShortcutAxisMoveGizmoInfo GetShortcutAxisMoveGizmoInfo(GizmoEventInfo eventInfo, GizmoControlType controlType, bool forward)
        {
            ShortcutAxisMoveGizmoInfo gizInfo = new ShortcutAxisMoveGizmoInfo()
            {
                controlObj = _targetObj,
                allObjs = ControlledObjects.ToArray(),
                camera = _camera,
                controlType = controlType,
                forward = forward,
            };
            
            // Corners 0 and 2 of the MoveStep rect are opposite corners, bottom-left and top-right
            // in GetWorldCorners order. Their average is the rect centre in GizmoCam screen space;
            // for example, (100,200) and (140,260) give (120,230).
            var gizmoObjParent = eventInfo.currentGizmo.transform.parent;
            MonGizmoScript gizCurScript = gizmoObjParent.GetComponent<MonGizmoScript>();
            Vector3[] corners = new Vector3[4];
            gizCurScript.GizmoComponent.MoveStep.GetWorldCorners(corners);
            
            Vector2 leftMiddlePoint = RectTransformUtility.WorldToScreenPoint(CameraManager.Instance.GizmoCam, corners[0]);
            Vector2 rightMiddlePoint = RectTransformUtility.WorldToScreenPoint(CameraManager.Instance.GizmoCam, corners[2]);
            gizInfo.screenPoint = (leftMiddlePoint + rightMiddlePoint) * 0.5f;
            return gizInfo;
        }





        /// <summary>
        /// With single2DGizmo set, the bounds cover all captured objects; otherwise only the
        /// control object is measured.
        /// </summary>
        private GizmoControlBounds CalcScreenBounds(GameObject[] allObjs, GameObject controlObj)
        {
            if (BasicOperationPlugin.Instance.GlobalParams.single2DGizmo)
            {
                return GizmoGeneral.GetGizmo2DBounds(new List<GameObject>(allObjs), false);
            }
            else
            {
                List<GameObject> curSelObjs = new List<GameObject>();
                curSelObjs.Add(controlObj);
                return GizmoGeneral.GetGizmo2DBounds(curSelObjs, false);
            }
        }

        #region 绑定操作事件

        /// <summary>
        /// 按下
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnStartMove(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
           
        }

        /// <summary>
        /// 移动事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnMoveing(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            // Forwards each move step with only the object; the two vectors from the behaviour are
            // not passed on.
            if (OnGameObjectsMove != null)
            {
                OnGameObjectsMove(obj);
            }
        }

        /// <summary>
        /// 移动事件结束
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="preLocation"></param>
        /// <param name="afterLocation"></param>
        public void OnEndMove(GameObject obj, Vector3 preLocation, Vector3 afterLocation)
        {           
           // Passes the behaviour's before and after positions through unchanged.
           if (OnGameObjectsMoveEnd != null)
            {
                OnGameObjectsMoveEnd(obj, preLocation, afterLocation);
            }
        }

        /// <summary>
        /// 按下
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnStartRotate(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
        }

        /// <summary>
        /// 旋转事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnRotating(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            // Forwards each rotate step with only the object; the two vectors from the behaviour
            // are dropped.
            if (OnGameObjectsRotate != null)
            {
                OnGameObjectsRotate(obj);
            }
        }

        /// <summary>
        /// 旋转事件结束
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnEndRotate(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            
        }

        /// <summary>
        /// 按下
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnStartScale(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            // Needs a ScaleGizmoInfo for the direction; on the non-2D path _gizmoInfo is null and
            // the event is not raised.
            if (OnGameObjectsStartScale != null)
            {
                ScaleGizmoInfo i = _gizmoInfo as ScaleGizmoInfo;
                if (i != null)
                {
                    OnGameObjectsStartScale(obj, prevScale, afterScale, i.operateDirection);
                }
            }
        }

        /// <summary>
        /// 缩放事件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnScaling(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            // Reads the direction from the 2D scale record. The Vector3 arguments become Vector2
            // here when the event is invoked, dropping z.
            if (OnGameObjectsScale != null)
            {
                ScaleGizmoInfo i = _gizmoInfo as ScaleGizmoInfo;
                OnGameObjectsScale(obj, prevScale, afterScale, i.operateDirection);
            }
        }

        /// <summary>
        /// 缩放事件结束
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        public void OnEndScale(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            
        }

        #endregion
    }
}
