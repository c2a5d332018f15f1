/*
 * Attaches a floating three-button menu (rotate, scale, move) to a 3D object and swaps
 * transform-controller components on that object as the buttons are used. Start builds the menu
 * under the gizmo canvas, wires the button events and adds the controller for the starting mode.
 * Each frame, Update repositions the menu from the object's BoxCollider, drives an active move or
 * scale drag, and syncs which buttons are enabled from MouseEventHandler. Button handlers go
 * through ChangeHandleType, which keeps the current mode in handleType, restyles the buttons and
 * adds or removes the controllers tracked in ctrlBaseList. Destroy tears down the controllers,
 * then the menu, then this component.
 */
using HighlightingSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BasicOperation
{
    public class GizmoOperation3DControl : MonoBehaviour
    {
        #region UI相关
        /// <summary>
        /// Screen-space gap in pixels between the object and each menu anchor: added to the upper
        /// projected point's y and subtracted from the lower one's in UpdateMenuPosition.
        /// </summary>
        public float menuDistFromGo = 42;
        /// <summary>
        /// Added to the upper anchor's x and subtracted from the lower anchor's x, so a positive
        /// value shifts the two anchors in opposite directions.
        /// </summary>
        public float menuHorizontalOffset = 0;

        /// <summary>
        /// Returns null when the prefab is not found, and Start then skips all menu setup but still
        /// adds the starting controller. The layer is set on the loaded asset before instantiating,
        /// so the copy inherits it. SetParent keeps the world position, so the local scale,
        /// rotation and z are reset afterwards to lay the panel flat in the canvas plane.
        /// </summary>
        static private GameObject GetGizmoMenu()
        {
            GameObject menu = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_GizmoMenuPanel);
            if (menu != null)
            {
                AppUtility.SetLayer(menu, TagLayerManager.Instance.GizmoLayerIdx, true);
                GameObject goUI = GameObject.Instantiate(menu);
                goUI.transform.SetParent(EasyGizmoManager.Instance.GizmoCanvas.transform);

                Vector3 lpos = goUI.transform.localPosition;
                goUI.transform.localScale = Vector3.one;
                lpos.z = 0;
                goUI.transform.localPosition = lpos;
                goUI.transform.localRotation = Quaternion.identity;
                return goUI;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Null when the menu prefab was missing; every use outside waitSetBtnStyle is guarded, and
        /// waitSetBtnStyle only runs after this has been assigned.
        /// </summary>
        private UIGizmo3DMenu _gizmoUiControl;
       
        #region Gizmos
        /// <summary>
        /// Together with onlyScaleAllowed this decides the button wiring in Start and the gray
        /// styles in ChangeHandleType: false grays all three buttons, while onlyScaleAllowed alone
        /// grays rotate and move.
        /// </summary>
        private bool interactable = true;//是否可用
        private bool onlyScaleAllowed = false;//只允许缩放

        /// <summary>
        /// Starts as Default, meaning the position/Y-rotation controller; Scale and Move are
        /// layered on top of it, while Rotation replaces it.
        /// </summary>
        private GizmoHandleType handleType = GizmoHandleType.Default;

        /// <summary>
        /// Controllers currently attached for this object. AddGizmoToControlList keeps entries
        /// unique, RemoveGizmoControl drops the first one of a kind, and DestroyHandler empties it.
        /// </summary>
        private List<TransformCtrlBase> ctrlBaseList = new List<TransformCtrlBase>();

        /// <summary>
        /// Fetched in OnEnable, so it is re-read whenever the component is enabled. When it is
        /// null, Update leaves the button enable state alone and the default controller's rotate
        /// visibility falls back to the local flags.
        /// </summary>
        private MouseEventHandler eventHandler = null;
        #endregion

        void Start()
        {
            GameObject menu = GetGizmoMenu();
            if (menu != null)
            {
                _gizmoUiControl = menu.AddComponent<UIGizmo3DMenu>();
                // Scale needs only interactable, while rotate and move also need
                // !onlyScaleAllowed; for example interactable true with onlyScaleAllowed true
                // gives (true, false, false). Update overwrites this every frame when eventHandler
                // exists.
                _gizmoUiControl.SetEnabled(interactable, interactable && !onlyScaleAllowed, interactable && !onlyScaleAllowed);

                // Must run after _gizmoUiControl is assigned, because it subscribes to that
                // component's events.
                waitSetBtnStyle();
                UpdateMenuPosition();
            }
            // Runs even without a menu, so the object is always controllable in its starting mode.
            AddGizmoControlByType(handleType);
        }

        /// <summary>
        /// Looked up lazily in UpdateMenuPosition; if the object has no BoxCollider, the menu is
        /// never repositioned.
        /// </summary>
        private BoxCollider collider;

        private void OnEnable()
        {
            eventHandler = this.gameObject.GetComponent<MouseEventHandler>();
        }

        /// <summary>
        /// Forces the PosUpCtrl line of every PositionAndYRotationCtrl in the list to refresh.
        /// </summary>
        void OnUndoRedo()
        {
            for (int i = 0; i < ctrlBaseList.Count; i++)
            {
                if (ctrlBaseList[i] is PositionAndYRotationCtrl)
                { 
                    (ctrlBaseList[i] as PositionAndYRotationCtrl).PosUpCtrl.UpdateLineForce();
                }
            }
        }

        #region UI事件处理部分
        /// <summary>
        /// Subscribes once, using the flags as they are at Start. With interactable false nothing
        /// is wired, so the buttons do nothing here. Scale and move use down/up pairs for
        /// press-and-drag, while rotate uses a single click that toggles its mode.
        /// </summary>
        private void waitSetBtnStyle()
        {
            if (interactable)
            {
                _gizmoUiControl.onBtnScaleEnter += OnBtnScaleEnter;
                _gizmoUiControl.onBtnScaleExit += OnBtnScaleExit;
                _gizmoUiControl.onBtnScaleDown += OnBtnScaleDown;
                _gizmoUiControl.onBtnScaleUp += OnBtnScaleUp;

                if (!onlyScaleAllowed)
                {
                    _gizmoUiControl.onBtnRotateEnter += OnBtnRotateEnter;
                    _gizmoUiControl.onBtnRotateClick += OnBtnRotateClick;
                    _gizmoUiControl.onBtnRotateExit += OnBtnRotateExit;

                    _gizmoUiControl.onBtnMoveEnter += OnBtnMoveEnter;
                    _gizmoUiControl.onBtnMoveExit += OnBtnMoveExit;
                    _gizmoUiControl.onBtnMoveDown += OnBtnMoveDown;
                    _gizmoUiControl.onBtnMoveUp += OnBtnMoveUp;
                }
            }
        }
        #endregion

        /// <summary>
        /// The second argument is stored as onlyScaleAllowed, so passing true restricts the menu to
        /// scaling. Start reads both flags for wiring, so calls made after Start only affect later
        /// button styling and rotate visibility.
        /// </summary>
        public void SetCtrlMode(bool isActable, bool isScaleAllowed)
        {
            onlyScaleAllowed = isScaleAllowed;
            interactable = isActable;
        }

        void Update()
        {
            // The menu is positioned before the drag is applied, so in a given frame it follows
            // the object's pose from before that frame's drag.
            UpdateMenuPosition();
            UpdateEvent();
            if (_gizmoUiControl != null && eventHandler != null)
            {
                // These per-kind states from MouseEventHandler take precedence over the flag-based
                // SetEnabled call made in Start.
                bool enableScaleHandle = eventHandler.GetGizmo3DEnabled(Gizmo3DKind.scaleGizmo);
                bool enableRotateHandle = eventHandler.GetGizmo3DEnabled(Gizmo3DKind.RotateGizmo);
                bool enableMoveHandle = eventHandler.GetGizmo3DEnabled(Gizmo3DKind.MoveStepGizmo);
                _gizmoUiControl.SetEnabled(enableScaleHandle, enableRotateHandle, enableMoveHandle);
            }
        }

        /// <summary>
        /// Each controller's handle is released before the controller itself is destroyed.
        /// GameObject.Destroy(this) removes only this component; the controlled object stays in the
        /// scene.
        /// </summary>
        public void Destroy()
        {
            DestroyHandler();
            if (_gizmoUiControl != null)
            {
                GameObject.Destroy(_gizmoUiControl.gameObject);
            }
            GameObject.Destroy(this);
        }

        /// <summary>
        /// Created on first entry into Move mode and reused afterwards.
        /// </summary>
        AxisMove axisMove;
        GizmoInfo axisMoveGizmoInfo;
        /// <summary>
        /// Between move-button down and up, handleType is Move, so each frame forwards a drag to
        /// axisMove and raises a MoveStep drag event. In Scale mode only the drag event is raised.
        /// </summary>
        private void UpdateEvent()
        {
            if (handleType == GizmoHandleType.Move && axisMove != null)
            {
                axisMove.OnMouseDragEvent(axisMoveGizmoInfo);
                OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.MoveStepGizmo, GizmoEventType.Drag, this.gameObject);
            }

            if (handleType == GizmoHandleType.Scale)
            {
                OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.scaleGizmo, GizmoEventType.Drag, this.gameObject);
            }
        }

        /// <summary>
        /// Places two menu anchors above and below the object on screen. yOffset is half the
        /// largest collider dimension: a size of (2, 4, 1) gives 4 × 0.5 = 2 local units.
        /// Offsetting the collider centre along the camera's up vector, taken into local space,
        /// keeps the anchors vertical on screen whatever the object's rotation.
        /// </summary>
        private void UpdateMenuPosition()
        {
            if (collider == null)
            {
                collider = this.gameObject.GetComponent<BoxCollider>();
            }
            if (collider != null)
            {
                float yOffset = Mathf.Max(collider.size.x, collider.size.y);
                yOffset = Mathf.Max(yOffset, collider.size.z) * 0.5f;

                Vector3 cameraUp = CameraManager.Instance.MainCam.transform.up;
                // InverseTransformVector also applies the inverse scale, so the result is
                // normalized to keep the offset exactly yOffset local units long.
                cameraUp = this.transform.InverseTransformVector(cameraUp);
                cameraUp = cameraUp.normalized;
                Vector3 position1 = collider.center + cameraUp * yOffset ;
                Vector3 position2 = collider.center - cameraUp * yOffset;

                position1 = this.transform.TransformPoint(position1);
                position2 = this.transform.TransformPoint(position2);

                // WorldToScreenPoint returns pixels plus depth; storing it in a Vector2 keeps only
                // x and y.
                Vector2 pos1 = CameraManager.Instance.MainCam.WorldToScreenPoint(position1);
                Vector2 pos2 = CameraManager.Instance.MainCam.WorldToScreenPoint(position2);

                // With the default values, screen points (400, 300) and (400, 200) become (400,
                // 342) and (400, 158).
                pos1 += new Vector2(menuHorizontalOffset, menuDistFromGo);
                pos2 -= new Vector2(menuHorizontalOffset, menuDistFromGo);

                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetTargetPosition(pos1, pos2);
                }
            }
        }

        /// <summary>
        /// Does nothing when type equals the current mode, so repeated presses never re-add
        /// controllers. Indices in btnStyleArray are 0 rotate, 1 scale and 2 move. Rotation is the
        /// only mode exchanged with the default controller; entering or leaving Scale or Move
        /// removes nothing.
        /// </summary>
        private void ChangeHandleType(GizmoHandleType type)
        {
            GizmoButtonStyle[] btnStyleArray = new GizmoButtonStyle[3];
            if (type != handleType)
            {
                switch (type)
                {
                    case GizmoHandleType.Default:
                        btnStyleArray[0] = GizmoButtonStyle.Normal;
                        btnStyleArray[1] = GizmoButtonStyle.Normal;
                        btnStyleArray[2] = GizmoButtonStyle.Normal;
                        break;
                    case GizmoHandleType.Rotation:
                        btnStyleArray[0] = GizmoButtonStyle.Clicked;
                        btnStyleArray[1] = GizmoButtonStyle.Normal;
                        btnStyleArray[2] = GizmoButtonStyle.Normal;
                        break;
                    case GizmoHandleType.Scale:
                        btnStyleArray[0] = GizmoButtonStyle.Normal;
                        btnStyleArray[1] = GizmoButtonStyle.Clicked;
                        btnStyleArray[2] = GizmoButtonStyle.Normal;
                        break;
                    case GizmoHandleType.Move:
                        btnStyleArray[0] = GizmoButtonStyle.Normal;
                        btnStyleArray[1] = GizmoButtonStyle.Normal;
                        btnStyleArray[2] = GizmoButtonStyle.Clicked;
                        break;
                }

                // Rotation to Default removes the rotate controller and restores the default one;
                // the AddGizmoControlByType call below then finds that component and the list
                // check skips the duplicate. Default to Rotation removes the default controller
                // before RotateCtrl is added.
                if (handleType == GizmoHandleType.Rotation)
                {
                    RemoveGizmoControl(GizmoHandleType.Rotation);
                    AddGizmoControlByType(GizmoHandleType.Default);
                }
                else if (type == GizmoHandleType.Rotation)
                {
                    RemoveGizmoControl(GizmoHandleType.Default);
                }

                handleType = type;

                AddGizmoControlByType(handleType);

                if (_gizmoUiControl != null)
                {
                    // Gray overrides the mode styles. For example, interactable true and
                    // onlyScaleAllowed true in Scale mode gives rotate gray, scale Clicked and
                    // move gray.
                    if (!interactable || onlyScaleAllowed)
                    {
                        btnStyleArray[0] = GizmoButtonStyle.gray;
                        btnStyleArray[2] = GizmoButtonStyle.gray;
                        if (!interactable)
                        {
                            btnStyleArray[1] = GizmoButtonStyle.gray;
                        }
                    }
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnRotate, btnStyleArray[0]);
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnScale, btnStyleArray[1]);
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnMove, btnStyleArray[2]);
                }


            }
        }

        /// <summary>
        /// Reuses a matching component already on the object or adds one, points it at this
        /// transform and records it. The negated Unity object test also treats a destroyed
        /// component as missing.
        /// </summary>
        private void AddGizmoControlByType(GizmoHandleType type)
        {
            switch (type)
            {
                case GizmoHandleType.Default://默认为位置控制
                    {
                        PositionAndYRotationCtrl rotateAndPositionCtrl = this.gameObject.GetComponent<PositionAndYRotationCtrl>();
                        if ((bool)!rotateAndPositionCtrl)
                        {
                            rotateAndPositionCtrl = this.gameObject.AddComponent<PositionAndYRotationCtrl>();
                        }
                        // The flag-based default is replaced by MouseEventHandler's RotateHand
                        // setting whenever a handler is present.
                        bool rotateVisible = interactable && !onlyScaleAllowed;
                        if (eventHandler != null)
                        {
                            rotateVisible = eventHandler.GetGizmo3DEnabled(Gizmo3DKind.RotateHand);
                        }
                        rotateAndPositionCtrl.SetRotateVisible(rotateVisible);
                        rotateAndPositionCtrl.SetSingleObjTarget(this.transform);
                        AddGizmoToControlList(rotateAndPositionCtrl);
                    }
                    break;
                case GizmoHandleType.Rotation:
                    {
                        RotateCtrl rotateTouch = this.gameObject.GetComponent<RotateCtrl>();
                        if ((bool)!rotateTouch)
                        {
                            rotateTouch = this.gameObject.gameObject.AddComponent<RotateCtrl>();
                        }
                        rotateTouch.SetSingleObjTarget(this.transform);
                        AddGizmoToControlList(rotateTouch);
                        break;
                    }
                case GizmoHandleType.Scale:
                    {
                        ScaleCtrlSimplify ctrlScale = this.gameObject.GetComponent<ScaleCtrlSimplify>();
                        if ((bool)!ctrlScale) 
                        {
                            ctrlScale = this.gameObject.gameObject.AddComponent<ScaleCtrlSimplify>();
                        }
                        ctrlScale.SetSingleObjTarget(transform);
                        AddGizmoToControlList(ctrlScale);
                        break;
                    }
                case GizmoHandleType.Move:
                    {
                        // Move adds no component: it builds the AxisMove state once, targeting
                        // only this object with Z-axis control and the main camera as it was at
                        // that moment.
                        if (axisMove == null)
                        {
                            axisMove = new AxisMove();
                            axisMoveGizmoInfo = new GizmoInfo();
                            axisMoveGizmoInfo.controlObj = this.gameObject;
                            axisMoveGizmoInfo.allObjs = new GameObject[] { this.gameObject};
                            axisMoveGizmoInfo.camera = CameraManager.Instance.MainCam;
                            axisMoveGizmoInfo.controlType = GizmoControlType.ZAxis;

                        }
                    }
                    break;
            }
        }

        private void AddGizmoToControlList(TransformCtrlBase ctrlBase)
        {
            if (!ctrlBaseList.Contains(ctrlBase))
            {
                ctrlBaseList.Add(ctrlBase);
            }
        }

        /// <summary>
        /// Removes only the first matching controller of each kind. Rotation matches any
        /// RotateCtrlBase and Scale matches any ScaleCtrlBase, which is broader than the concrete
        /// types added. Move has no component to remove.
        /// </summary>
        private void RemoveGizmoControl(GizmoHandleType type)
        {
            switch (type)
            {
                case GizmoHandleType.Default://默认为位置控制
                    {
                        for (int i = 0; i < ctrlBaseList.Count; i++)
                        {
                            if (ctrlBaseList[i] is PositionAndYRotationCtrl)
                            {
                                ctrlBaseList[i].DestroyHandle();
                                // DestroyImmediate rather than Destroy, so that a GetComponent
                                // call later in the same frame, such as the re-add in
                                // ChangeHandleType, no longer finds the component.
                                GameObject.DestroyImmediate(ctrlBaseList[i]);
                                ctrlBaseList.RemoveAt(i);
                                break;
                            }
                        }

                    }
                    break;
                case GizmoHandleType.Rotation:
                    {
                        for (int i= 0; i < ctrlBaseList.Count; i++)
                        {
                            if (ctrlBaseList[i] is RotateCtrlBase)
                            {
                                ctrlBaseList[i].DestroyHandle();
                                GameObject.DestroyImmediate(ctrlBaseList[i]);
                                ctrlBaseList.RemoveAt(i);
                                break;
                            }
                        }
                        break;
                    }
                case GizmoHandleType.Scale:
                    {
                        for (int i = 0; i < ctrlBaseList.Count; i++)
                        {
                            if (ctrlBaseList[i] is ScaleCtrlBase)
                            {
                                ctrlBaseList[i].DestroyHandle();
                                GameObject.DestroyImmediate(ctrlBaseList[i]);
                                ctrlBaseList.RemoveAt(i);
                                break;
                            }
                        }
                        break;
                    }
                case GizmoHandleType.Move:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Deferred Destroy is enough here because nothing is re-added afterwards; the list is
        /// cleared so that later calls find nothing to destroy again.
        /// </summary>
        private void DestroyHandler()
        {
            if (ctrlBaseList != null)
            {
                for (int i = 0; i < ctrlBaseList.Count; i++)
                {
                    ctrlBaseList[i].DestroyHandle();
                    GameObject.Destroy(ctrlBaseList[i]);
                }
                ctrlBaseList.Clear();
            }
        }

        public void ShowUIPanel(bool isShow)
        {
            if (_gizmoUiControl != null)
            {
                _gizmoUiControl.Show(isShow);
            }
        }

        #region 事件处理
        /// <summary>
        /// Hover is applied only when rotate is not the active mode, so the active Clicked style is
        /// not overwritten; the OperationManager event fires either way.
        /// </summary>
        private void OnBtnRotateEnter()
        {
            if (handleType != GizmoHandleType.Rotation)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnRotate, GizmoButtonStyle.Hover);
                }
            }
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.RotateGizmo, GizmoEventType.Enter, this.gameObject);
        }

        /// <summary>
        /// Clicking toggles between Rotation and Default. ChangeHandleType then restyles all three
        /// buttons, which can replace the Clicked style set here with gray.
        /// </summary>
        private void OnBtnRotateClick()
        {
            if (handleType != GizmoHandleType.Rotation)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnRotate, GizmoButtonStyle.Clicked);
                }
                ChangeHandleType(GizmoHandleType.Rotation);
            }
            else
            {
                ChangeHandleType(GizmoHandleType.Default);
            }
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.RotateGizmo, GizmoEventType.Click, this.gameObject);
        }
        private void OnBtnRotateExit()
        {
            if (handleType != GizmoHandleType.Rotation)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnRotate, GizmoButtonStyle.Normal);
                }
            }

            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.RotateGizmo, GizmoEventType.Exit, this.gameObject);
        }

        /// <summary>
        /// Like the rotate hover, this leaves the button's style alone while scaling is active.
        /// </summary>
        private void OnBtnScaleEnter()
        {
            if (handleType != GizmoHandleType.Scale)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnScale, GizmoButtonStyle.Hover);
                }
            }

            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.scaleGizmo, GizmoEventType.Enter, this.gameObject);
        }
        private void OnBtnScaleExit()
        {
            if (handleType != GizmoHandleType.Scale)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnScale, GizmoButtonStyle.Normal);
                }
            }

            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.scaleGizmo, GizmoEventType.Exit, this.gameObject);
        }
        /// <summary>
        /// The order matters: ChangeHandleType adds or finds the ScaleCtrlSimplify, so on the first
        /// press the loop below already finds it and starts its XYZ drag.
        /// </summary>
        private void OnBtnScaleDown()
        {
            if (_gizmoUiControl != null)
            {
                _gizmoUiControl.SetBtnStyle(GizmoButton.BtnScale, GizmoButtonStyle.Clicked);
                _gizmoUiControl.BeginDragButtonSingle(GizmoButton.BtnScale);
            }

            ChangeHandleType(GizmoHandleType.Scale);

            for (int i = 0; i < ctrlBaseList.Count; i++)
            {
                ScaleCtrlSimplify scaleCtrl = ctrlBaseList[i] as ScaleCtrlSimplify;
                if (scaleCtrl != null)
                {
                    scaleCtrl.OnXYZCtrlDownEvent();
                }
            }
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.scaleGizmo, GizmoEventType.Down, this.gameObject);
        }
        /// <summary>
        /// Returns to Default. The ScaleCtrlSimplify added on the way into Scale stays attached and
        /// listed, because only Rotation triggers a removal.
        /// </summary>
        private void OnBtnScaleUp()
        {
            if (_gizmoUiControl != null)
            {
                _gizmoUiControl.EndDragSingleButton();
            }
            ChangeHandleType(GizmoHandleType.Default);
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.scaleGizmo, GizmoEventType.Up, this.gameObject);
        }

        private void OnBtnMoveEnter()
        {
            if (handleType != GizmoHandleType.Move)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnMove, GizmoButtonStyle.Hover);
                }
            }
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.MoveStepGizmo, GizmoEventType.Enter, this.gameObject);
        }

        private void OnBtnMoveExit()
        {
            if (handleType != GizmoHandleType.Move)
            {
                if (_gizmoUiControl != null)
                {
                    _gizmoUiControl.SetBtnStyle(GizmoButton.BtnMove, GizmoButtonStyle.Normal);
                }
            }
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.MoveStepGizmo, GizmoEventType.Exit, this.gameObject);
        }

        /// <summary>
        /// ChangeHandleType(Move) must run before the lines below, because it creates axisMove and
        /// axisMoveGizmoInfo, which both dereference.
        /// </summary>
        private void OnBtnMoveDown()
        {
            if (_gizmoUiControl != null)
            {
                _gizmoUiControl.SetBtnStyle(GizmoButton.BtnMove, GizmoButtonStyle.Clicked);
                _gizmoUiControl.BeginDragButtonSingle(GizmoButton.BtnMove);
            }
            ChangeHandleType(GizmoHandleType.Move);
            if (HandlerManager.Instance.TransHandler != null)
            {
                HandlerManager.Instance.TransHandler.Target = axisMoveGizmoInfo.controlObj;
                HandlerManager.Instance.TransHandler.SetTransLineGuideStartPoint();
            }
            axisMove.OnMouseDownEvent(axisMoveGizmoInfo);
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.MoveStepGizmo, GizmoEventType.Down, this.gameObject);
        }

        /// <summary>
        /// Relies on axisMove having been created by an earlier move-down. Once handleType is back
        /// to Default, UpdateEvent stops forwarding drags.
        /// </summary>
        private void OnBtnMoveUp()
        {
            if (_gizmoUiControl != null)
            {
                _gizmoUiControl.EndDragSingleButton();
            }
            ChangeHandleType(GizmoHandleType.Default);
            HandlerManager.Instance.TransHandler?.EnableTransLineGuide(false);
            axisMove.OnMouseUpEvent(axisMoveGizmoInfo);
            OperationManager.Instance.On3DEventTrigger(Gizmo3DKind.MoveStepGizmo, GizmoEventType.Up, this.gameObject);
        }
        #endregion

        /// <summary>
        /// Default means the position/Y-rotation controller. Scale and Move keep it attached and
        /// add their own control, while Rotation replaces it.
        /// </summary>
        private enum GizmoHandleType
        {
            Default,
            Rotation,
            Scale,
            Move
        }
    }

}
