/*
 * Base component for scene objects that the pointer can select and drag; it tests hits, moves the
 * shared set of controlled objects, and can lock a drag to one axis. Enabled handlers register
 * with OperationManager, which forwards the Precisely pointer callbacks. A drag runs down, begin
 * drag, per-frame drag, end drag, then up. Begin drag records the start ray point and positions,
 * and DragMove adds each frame's plane delta to every object in the static ControledObjects set.
 * Holding Ctrl locks motion to the larger of the accumulated horizontal or vertical offsets in the
 * selectable ancestor's local axes. Scale, rotate and step hooks are empty defaults for
 * subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using System;
using MouseEventType = PriviZo.Form.MouseEventType;

namespace BasicOperation
{
    // 操作类，选中物体可以操作的的物体，都需要挂载这个脚本 ( 修改了一些功能 )
    public abstract class MouseEventHandler : MonoBehaviour
    {
        public delegate void MouseEvent();

        /// <summary>
        /// This is a static event, so every handler shares one invocation list. A handler's
        /// OnDestroy leaves it as it is.
        /// </summary>
        public static event MouseEvent OnMouseEvtMoveOver;      // 鼠标移动完毕事件

        /// <summary>
        /// Ray from the main camera through the pointer, rebuilt at drag start from the press
        /// position and each frame from the current mouse position.
        /// </summary>
        private Ray _ray;
        private Dictionary<GameObject, Vector3> _dicControlObjsPos;        //记录拖动中的所有物体的位置信息

        /// <summary>
        /// Screen position of the last pointer press; begin drag casts its ray from here rather
        /// than from where the drag threshold was crossed.
        /// </summary>
        private Vector3 _mouseDownPosition;

        //virtual method
        public virtual void OnMouseOverItem()
        {
        }
        #region 事件信息池

        /// <summary>
        /// Static, so every handler moves the same set of objects; it is assigned from outside
        /// through ControledObjects.
        /// </summary>
        private static HashSet<GameObject> _controledObjects;

        /// <summary>
        /// Lets subclasses read the start positions recorded at begin drag; it is empty after
        /// pointer up.
        /// </summary>
        protected Dictionary<GameObject, Vector3> DicControlObjsPos
        {
            get
            {
                return _dicControlObjsPos;
            }
        }

        public static HashSet<GameObject> ControledObjects
        {
            get
            {
                return _controledObjects;
            }
            set
            {
                _controledObjects = value;
            }
        }
        #endregion

        /// <summary>
        /// True between pointer enter and exit, so Update calls OnMouseOverItem every frame while
        /// the pointer is over the object.
        /// </summary>
        private bool _onMouseOverItem = false;

        /// <summary>
        /// Last pointer phase seen by this handler; begin drag sets it to Drag before calling
        /// _isCanControl.
        /// </summary>
        protected MouseEventType mouseEventType = MouseEventType.None;

        /// <summary>
        /// 鼠标停留在物体上时，每帧调用 OnMouseOverItem
        /// </summary>
        protected virtual void Update()
        {
            if (_onMouseOverItem)
            {
                OnMouseOverItem();
            }
        }

        /// <summary>
        /// 动态模型自动处理逻辑在此调用
        /// </summary>
        protected virtual void Start()
        {
            AutoDealDynamicModel();
        }

        /// <summary>
        /// Paired with OnDisable, so only enabled handlers stay registered with OperationManager.
        /// </summary>
        protected virtual void OnEnable()
        {
            OperationManager.Instance.RegisterEventHandler(this);
        }

        protected virtual void OnDisable()
        {
            OperationManager.Instance.UnRegisterEventHander(this);
        }

        protected virtual void OnDestroy()
        {
            // The event is static and its subscribers belong to other objects, so it is not
            // cleared here.
        }

        /// <summary>
        /// 是否可以选中物体
        /// </summary>
        /// <param name="btnDown"></param>
        /// <returns></returns>
        private bool _isCanControl(bool btnDown = true, PointerEventData eventData = null)
        {
            // Refuses control when the component is disabled or there is no main camera.
            if (!enabled)
                return false;

            if (CameraManager.Instance.MainCam == null)
                return false;

            if (eventData != null)
            {
                // A pressed item on a selectable layer, outside a drag, selects its parent instead
                // and refuses control; every other case returns true.
                if (eventData.eligibleForClick)
                {
                    RaycastResult rayStructResult = eventData.pointerPressRaycast;
                    if (rayStructResult.gameObject != null)
                    {
                        //按鼠标在物体上才会执行
                        if (TagLayerManager.Instance.ContainsLayer(TagLayerManager.Instance.SelectableLayerBinary, 1 << rayStructResult.gameObject.layer))
                        {
                            //选中物体的层状关系
                            if (mouseEventType != MouseEventType.Drag)
                            {
                                _addParentToSelection(rayStructResult.gameObject.transform);
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary> 选择父级 </summary>
        private void _addParentToSelection(Transform subTrans)
        {
            //选中物体的父级物体
            if (subTrans.parent != null && TagLayerManager.Instance.ContainsLayer(TagLayerManager.Instance.SelectableLayerBinary, 1 << subTrans.parent.gameObject.layer))
            {
                // Clears the current selection first unless the parent is already selected, then
                // selects the parent and shows the custom gizmo.
                if (!MonoSingleton<EditorObjectSelection>.Instance.IsGameObjectSelected(subTrans.parent.gameObject))
                {
                    MonoSingleton<EditorObjectSelection>.Instance.ClearSelection(true);
                }

                MonoSingleton<EditorObjectSelection>.Instance.SelectGameObject(subTrans.parent.gameObject);
                MonoSingleton<EditorGizmoSystem>.Instance.CustomGizmo.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 记录所有拖拽对象的位置信息
        /// </summary>
        private void RecordControlObjsPosition()
        {
            // Created lazily on the first begin drag; MoveControlObjects does nothing until this
            // dictionary exists.
            if (_dicControlObjsPos == null)
            {
                _dicControlObjsPos = new Dictionary<GameObject, Vector3>();
            }
            _dicControlObjsPos.Clear();

            foreach (GameObject go in _controledObjects)
            {
                if (_dicControlObjsPos.ContainsKey(go))
                {
                    _dicControlObjsPos.Remove(go);
                }
                _dicControlObjsPos.Add(go, go.transform.position);
            }
        }

        private void ClearControlObjsPosition()
        {
            if (_dicControlObjsPos != null)
            {
                _dicControlObjsPos.Clear();
            }
        }
        /// <summary>
        /// Turns a screen-space offset into a world offset on the plane through pointB facing the
        /// camera; while bOrthographicMove is false it returns true and leaves perspectiveVect
        /// unchanged.
        /// </summary>
        private bool GetPerspectiveMoveVect(Vector3 screenVect, Vector3 pointB, Camera cam, ref Vector3 perspectiveVect)
        {
            if (!bOrthographicMove)
            {
                return true;
            }

            // Moves pointB to screen space and adds the offset to get the second screen point.
            Vector3 convertPointB = cam.WorldToScreenPoint(pointB);
            Vector3 convertPointA = convertPointB + screenVect;

            Plane p = new Plane(cam.transform.forward, pointB);
            Ray ray = cam.ScreenPointToRay(convertPointA);
            float resDis;
            // Fails when the ray from the offset point does not hit the camera-facing plane.
            if (p.Raycast(ray, out resDis))
            {
                Vector3 convertPointToWorldPos = ray.GetPoint(resDis);
                perspectiveVect = convertPointToWorldPos - pointB;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取选中的 物体 是否 被选中
        /// </summary>
        /// <param name="screenPoint">鼠标 位置</param>
        /// <param name="selectCam">摄像机</param>
        /// <param name="selectionWorldPoint"></param>
        /// <param name="bPreciseInterSect">检测交点</param>
        /// <returns></returns>
        public virtual bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            bool res = false;
            selectionWorldPoint = Vector3.zero;

            // UI objects use a pixel test, any object with a particle renderer in its children
            // always counts as hit, and other objects use a mesh test that can report the hit
            // point.
            if (this.transform is RectTransform)
            {
                res = PixelSelection.IsRawImageSelected(this.gameObject, screenPoint, selectCam);
            }
            else
            {
                // mesh 应该是不存在粒子
                ParticleSystemRenderer ps = this.gameObject.GetComponentInChildren<ParticleSystemRenderer>();
                if (ps != null)
                {
                    // selectionWorldPoint stays at zero on this path.
                    res = true;
                }
                else
                {
                    res = MeshSelection.IsGameObjectSelected(this.gameObject, screenPoint, selectCam, out selectionWorldPoint, bPreciseInterSect);
                }
            }

            return res;
        }

        /// <summary>
        /// 获取物体是否被选中
        /// </summary>
        /// <returns></returns>
        public virtual bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            bool res = false;
            Vector3 crossPoint = Vector3.zero;
            // Same three-way split as IsGameObjectSelected, tested against the screen box from
            // rectStart to rectEnd.
            if (this.transform is RectTransform)
            {
                res = PixelSelection.IsImageItemSelectedInBox(gameObject, rectStart, rectEnd, cam);
            }
            else
            {
                // mesh 应该是不存在粒子
                ParticleSystemRenderer ps = this.gameObject.GetComponentInChildren<ParticleSystemRenderer>();
                if (ps != null)
                {
                    res = true;
                }
                else
                {
                    res = MeshSelection.IsGameObjectInBox(gameObject, rectStart, rectEnd, cam, out crossPoint);
                }
            }

            return res;
        }

        /// <summary>
        /// 获取 mesh数据
        /// </summary>
        /// <param name="verticeList"></param>
        /// <param name="triangleList"></param>
        /// <param name="meshParents"></param>
        /// <returns></returns>
        [Obsolete("Please use GetMeshData(out List<Vector3[]> verticeList, out List<int[]> triangleList, out List<Transform> meshParents, out List<Bounds> boundsList) replace.")]
        public virtual bool GetMeshData(out List<Vector3[]> verticeList, out List<int[]> triangleList, out List<Transform> meshParents, out List<Renderer> rendererList)
        {
            // Default returns empty lists and false, meaning no mesh data.
            verticeList = new List<Vector3[]>();
            triangleList = new List<int[]>();
            meshParents = new List<Transform>();
            rendererList = new List<Renderer>();
            return false;
        }

        public virtual bool GetMeshData(out List<Vector3[]> verticeList, out List<int[]> triangleList, out List<Transform> meshParents, out List<Bounds> boundsList)
        {
            // Subclasses override this to supply per-mesh vertices, triangles, parent transforms
            // and bounds; the default returns empty lists and false.
            verticeList = new List<Vector3[]>();
            triangleList = new List<int[]>();
            meshParents = new List<Transform>();
            boundsList = new List<Bounds>();
            return false;
        }

        /// <summary>
        /// 获取 操作类型
        /// </summary>
        /// <returns></returns>
        public virtual OperateGizmoTypes GetOperateGizmoType()
        {
            // A RectTransform marks the object as 2D; AutoDealDynamicModel depends on this.
            if (this.transform is RectTransform)
            {
                return OperateGizmoTypes.Type2D;
            }
            else
            {
                return OperateGizmoTypes.Type3D;
            }
        }

        /// <summary>
        /// 获取对象的类型
        /// </summary>
        /// <returns></returns>
        public virtual ObjectType GetObjectType()
        {
            return ObjectType.Object3D;
        }

        /// <summary>
        /// 移入，移除，按下，弹起
        /// </summary>
        public virtual void OnPointerEnterPrecisely(PointerEventData eventData)
        {
            _onMouseOverItem = true;
            mouseEventType = MouseEventType.Enter;
        }

        public virtual void OnPointerExitPrecisely(PointerEventData eventData)
        {
            MouseEventType tempMouseEventType = mouseEventType;

            _onMouseOverItem = false;
            mouseEventType = MouseEventType.Exit;


        }

        public virtual void OnPointerDownPrecisely(PointerEventData eventData)
        {
            // Stored for OnBeginDragPrecisely, which builds its start ray from this point.
            _mouseDownPosition = eventData.position;
            mouseEventType = MouseEventType.Down;
        }

        public virtual void OnPointerUpPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;
            // The up phase restores the cursor and gizmo, then raises the static move-finished
            // event to all subscribers.
            Cursor.visible = true;       //运行拖动完之后，显示系统光标

            MonoSingleton<EasyGizmoManager>.Instance.ShowGizmo(true);

            if (OnMouseEvtMoveOver != null)
            {
                OnMouseEvtMoveOver();
            }

            // Returns before clearing the recorded positions when no controlled set has been
            // assigned.
            if (_controledObjects == null)
                return;

            ClearControlObjsPosition();
        }

        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="eventData"></param>
        public virtual void OnBeginDragPrecisely(PointerEventData eventData)
        {
            // Set before _isCanControl, so the parent-selection branch there does not fire during
            // a drag.
            mouseEventType = MouseEventType.Drag;

            isDrag = true;
            if (_isCanControl(true, eventData))
            {
                // Intersects the press ray with a plane through the item's current position facing
                // along the camera's forward; that point becomes the first prevCrossPoint.
                Vector3 camLookAt = CameraManager.Instance.MainCam.transform.forward;
                _ray = CameraManager.Instance.MainCam.ScreenPointToRay(_mouseDownPosition);
                mouseDownItemPositon = transform.position;
                MathfHelper.CalPlaneLineIntersectPoint(camLookAt, mouseDownItemPositon, _ray.direction, _ray.origin, out prevCrossPoint);

                // The gizmo is hidden for the whole drag and shown again on pointer up.
                MonoSingleton<EasyGizmoManager>.Instance.ShowGizmo(false);        //拖动中不显示

                // 记录选中物体的位置信息
                RecordControlObjsPosition();

                //设置绘制线组件为不可用
                SelectionManager.Instance.ISDrawBoxLineEnabled = false;

                // Animations of controlled objects stop while they are dragged and resume in
                // OnEndDragPrecisely.
                DynamicAnimationUtility.StopAnimation(_controledObjects.ToArray());
            }
        }

        /// <summary>
        /// Plane hit point from the previous frame; each frame's move is the difference from it.
        /// </summary>
        private Vector3 prevCrossPoint;
        /// <summary>
        /// Anchor of the drag plane, fixed at begin drag, so objects move in a camera-parallel
        /// plane at the item's depth.
        /// </summary>
        private Vector3 mouseDownItemPositon;
        public virtual void OnDragPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Drag;

            isDrag = true;
            DragMove();
        }

        public virtual void OnEndDragPrecisely(PointerEventData eventData)
        {
            mouseEventType = MouseEventType.Up;

            isDrag = false;

            // Clears the accumulated offsets and axis-lock flags, so the next drag starts unlocked
            // from zero.
            dragMoveHorizontalDirection = 0.0f;
            dragMoveVerticalDirection = 0.0f;

            isOrthogonalXMove = false;
            isOrthogonalYMove = false;

            OnOrthogonalMove = false;

            //设置绘制线组件为可用
            SelectionManager.Instance.ISDrawBoxLineEnabled = true;

            // Restarts the animations stopped at begin drag.
            DynamicAnimationUtility.PlayAnimation(_controledObjects.ToArray());
        }

        #region drag move

        /// <summary>
        /// Moves the controlled objects by the change in the mouse ray's hit on the drag plane
        /// since the last frame, with an optional axis lock.
        /// </summary>
        public virtual void DragMove()
        {
            Camera cam = CameraManager.Instance.MainCam;
            Vector3 camLookAt = cam.transform.forward;

            // When the camera has a ViewCanvasComp, the raw mouse position is remapped through
            // GetMousePosByCurView before casting.
            var argCanvas = cam.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
            Vector2 vecMouse = Input.mousePosition;
            if (argCanvas != null)
            {
                vecMouse = argCanvas.GetMousePosByCurView(Input.mousePosition.x, Input.mousePosition.y, Screen.width, Screen.height);
            }

            _ray = CameraManager.Instance.MainCam.ScreenPointToRay(vecMouse);
            Vector3 crossPoint;

            //3D引擎交点，平面的交点不做正交操作计算
            if (MathfHelper.CalPlaneLineIntersectPoint(camLookAt, mouseDownItemPositon, _ray.direction, _ray.origin, out crossPoint))
            {
                //记录鼠标上一帧交点
                Vector3 content = crossPoint - prevCrossPoint;
                // Updated before any locking, so the next frame's delta is measured from the true
                // pointer position.
                prevCrossPoint = crossPoint;

                // Transform whose local axes define horizontal and vertical for the lock; without
                // it the raw delta is applied.
                Transform selectObject = AppUtility.FindSpecificFather(this.transform, TagLayerManager.Instance.SelectableLayerBinary);
                bool isKeyDownOrthogonalMove = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                if (selectObject != null)
                {
                    // On the first Ctrl frame, OnOrthogonalMoveAgain pulls back the off-axis
                    // movement already made freely.
                    if (!OnOrthogonalMove && isKeyDownOrthogonalMove)
                    {
                        OnOrthogonalMoveAgain();
                    }

                    // The delta in the ancestor's local space is added to running totals that
                    // decide the locked axis.
                    Vector3 moveVect = selectObject.InverseTransformDirection(content);
                    dragMoveHorizontalDirection += moveVect.x;
                    dragMoveVerticalDirection += moveVect.y;

                    // 判定移动方向, 优先移动方向判定，必须先判定，使初始判定逻辑良好
                    if (isKeyDownOrthogonalMove)
                    {
                        // bSyncOrThorMove holds the previous X-lock flag so a change of axis can
                        // be detected.
                        OnOrthogonalMove = true;
                        bool bSyncOrThorMove = isOrthogonalXMove;

                        // The axis with the larger accumulated magnitude wins; ties go to X.
                        if (Mathf.Abs(dragMoveHorizontalDirection) >= Mathf.Abs(dragMoveVerticalDirection))
                        {
                            isOrthogonalXMove = true;
                            isOrthogonalYMove = false;
                        }
                        else
                        {
                            isOrthogonalYMove = true;
                            isOrthogonalXMove = false;
                        }

                        // True only when the locked axis switched on this frame.
                        bSyncOrThorMove = bSyncOrThorMove != isOrthogonalXMove;

                        if (bSyncOrThorMove)
                        {
                            if (isOrthogonalXMove)
                            {
                                // On a switch, the move undoes the total already applied on the
                                // old axis and applies the whole total on the new one. Example:
                                // totals H=5, V=2 under an X lock, then a frame of (0,4) gives
                                // H=5, V=6, a Y lock and a move of (-5, 6, 0).
                                moveVect = new Vector3(dragMoveHorizontalDirection, -(dragMoveVerticalDirection - moveVect.y), 0.0f);
                            }

                            if (isOrthogonalYMove)
                            {
                                moveVect = new Vector3(-(dragMoveHorizontalDirection - moveVect.x), dragMoveVerticalDirection, 0.0f);
                            }
                        }
                        else
                        {
                            // Without a switch only the component on the locked axis is applied.
                            if (isOrthogonalXMove)
                            {
                                moveVect = new Vector3(moveVect.x, 0.0f, 0.0f);
                            }

                            if (isOrthogonalYMove)
                            {
                                moveVect = new Vector3(0.0f, moveVect.y, 0.0f);
                            }
                        }
                    }

                    // Converts the filtered local move back to world space.
                    content = selectObject.TransformDirection(moveVect);
                }
                // 判定移动方向 end

                {
                    MoveControlObjects(content);
                }
            }
        }
        #endregion

        /// <summary>
        /// 移动物体
        /// </summary>
        /// <param name="moveVect"></param>
        public virtual void MoveControlObjects(Vector3 moveVect)
        {
            // Drops every controlled object without a MouseEventHandler before moving.
            ControledObjects.RemoveWhere(go => { return ControlledObjsFileter(go); });

            if ((_controledObjects == null) || (_dicControlObjsPos == null))
                return;


            // Each object is moved by the same world delta; the loop stops after 10000 items.
            short i = 0;
            using (var iter = _controledObjects.GetEnumerator())
            {
                while (iter.MoveNext() && i++ < 10000)
                {
                    Transform trans = iter.Current.transform;
                    if (trans != null)
                    {
                        trans.position = trans.position + moveVect;
                    }
                }
            }
        }

        /// <summary>
        /// 拖拽对象过滤
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public virtual bool ControlledObjsFileter(GameObject go)
        {
            // Returns true to remove the object when it has no MouseEventHandler component.
            MouseEventHandler mouseEventHandler = go.GetComponent<MouseEventHandler>();
            if (mouseEventHandler == null)
                return true;       //如果没有找到PPT空间

            return false;
        }

        /// <summary>
        /// Starts an axis lock in the middle of a drag by moving back along the suppressed axis by
        /// its accumulated total. Example: totals H=3, V=1 lock to X and move by -1 along local y.
        /// </summary>
        internal void OnOrthogonalMoveAgain()
        {
            Transform selectObject = AppUtility.FindSpecificFather(this.transform, TagLayerManager.Instance.SelectableLayerBinary);
            if (selectObject != null)
            {
                if (Mathf.Abs(dragMoveHorizontalDirection) >= Mathf.Abs(dragMoveVerticalDirection))
                {
                    isOrthogonalXMove = true;
                    isOrthogonalYMove = false;
                }
                else
                {
                    isOrthogonalYMove = true;
                    isOrthogonalXMove = false;
                }

                if (isOrthogonalXMove)
                {
                    MoveControlObjects(selectObject.TransformDirection(new Vector3(0.0f, -dragMoveVerticalDirection, 0.0f)));
                }
                else if (isOrthogonalYMove)
                {
                    MoveControlObjects(selectObject.TransformDirection(new Vector3(-dragMoveHorizontalDirection, 0.0f, 0.0f)));
                }

                OnOrthogonalMove = true;
            }
        }

        /// <summary>
        /// Ends an axis lock by moving forward again by the suppressed accumulated total, which
        /// returns objects to where free dragging would have put them, then clears all lock flags.
        /// </summary>
        internal void OutOrthogonalMove()
        {
            Transform selectObject = AppUtility.FindSpecificFather(this.transform, TagLayerManager.Instance.SelectableLayerBinary);
            if (selectObject != null)
            {
                if (isOrthogonalXMove)
                {
                    MoveControlObjects(selectObject.TransformDirection(new Vector3(0.0f, dragMoveVerticalDirection, 0.0f)));
                }
                else if (isOrthogonalYMove)
                {
                    MoveControlObjects(selectObject.TransformDirection(new Vector3(dragMoveHorizontalDirection, 0.0f, 0.0f)));
                }

                isOrthogonalXMove = false;
                isOrthogonalYMove = false;

                OnOrthogonalMove = false;
            }
        }

        #region move position

        private bool isOrthogonalXMove = false;
        private bool isOrthogonalYMove = false;
        /// <summary>
        /// True while an axis lock is active; DragMove calls OnOrthogonalMoveAgain only when this
        /// is false and Ctrl is held.
        /// </summary>
        internal bool OnOrthogonalMove = false;
        /// <summary>
        /// Defaults to true, so GetPerspectiveMoveVect projects unless this is turned off.
        /// </summary>
        private bool bOrthographicMove = true;
        private bool isCopyDrag = false;

        /// <summary>
        /// Totals of this drag's movement in the selectable ancestor's local x and y; they are
        /// reset at end drag.
        /// </summary>
        internal float dragMoveHorizontalDirection = 0.0f;
        internal float dragMoveVerticalDirection = 0.0f;

        /// <summary>
        /// True from begin drag until end drag.
        /// </summary>
        public bool isDrag = false;
        #endregion

        #region scale   //支持有效的缩放操作

        #region down

        [Obsolete("Please use OnScaleDownEvent(GizmoInfo scaleGizmoInfo, int objIndex) replace.")]
        public virtual void OnScaleDownEvent(GizmoInfo scaleGizmoInfo)
        {
        }

        /// <summary>
        /// Scale hook called with the gizmo state and object index; the default does nothing.
        /// </summary>
        public virtual void OnScaleDownEvent(GizmoInfo scaleGizmoInfo, int objIndex)
        {
        }

        #endregion

        #region drag

        [Obsolete("Please use OnScaleDragEvent(GizmoInfo scaleGizmoInfo, int objIndex) replace.")]
        public virtual bool OnScaleDragEvent(GizmoInfo scaleGizmoInfo)
        {
            return true;
        }

        /// <summary>
        /// The default returns true for every scale drag frame.
        /// </summary>
        public virtual bool OnScaleDragEvent(GizmoInfo scaleGizmoInfo, int objIndex)
        {
            return true;
        }

        #endregion

        #region up

        [Obsolete("Please use OnScaleUpEvent(GizmoInfo scaleGizmoInfo, int objIndex) replace.")]
        public virtual void OnScaleUpEvent(GizmoInfo scaleGizmoInfo)
        {
        }

        public virtual void OnScaleUpEvent(GizmoInfo scaleGizmoInfo, int objIndex)
        {
        }

        #endregion

        #endregion

        #region rotate     //支持有效的自由旋转操作

        public virtual void OnRotateDownEvent(GizmoInfo rotateGizmoInfo)
        {
        }

        /// <summary>
        /// The default returns true for every rotate drag frame.
        /// </summary>
        public virtual bool OnRotateDragEvent(GizmoInfo rotateGizmoInfo)
        {
            return true;
        }

        public virtual void OnRotateUpEvent(GizmoInfo rotateGizmoInfo)
        {
        }

        #endregion

        #region move step     //支持有效的步骤操作
        public virtual void OnMoveStepDownEvent(GizmoInfo info)
        {
        }

        /// <summary>
        /// The default returns true for every step drag frame.
        /// </summary>
        public virtual bool OnMoveStepDragEvent(GizmoInfo info)
        {
            return true;
        }

        public virtual void OnMoveStepUpEvent(GizmoInfo info)
        {
        }

        #endregion

        /// <summary>
        /// 获取动态编辑模型支持的部件的启用情况
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public virtual bool GetGizmo3DEnabled(Gizmo3DKind kind)
        {
            // The default enables every gizmo part.
            return true;
        }

        /// <summary>
        /// Seeds the drag totals for a copy drag and clears the lock flag, so a later Ctrl press
        /// treats these values as movement already made.
        /// </summary>
        public void SetCopyDragDirection(float x, float y)
        {
            isCopyDrag = true;

            OnOrthogonalMove = false;

            dragMoveHorizontalDirection = x;
            dragMoveVerticalDirection = y;
        }

        /// <summary>
        /// 是否支持反选
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSupportReverseSelection()
        {
            // The default allows reverse selection.
            return true;
        }

        /// <summary>
        /// 更具挂载的组件，自动处理模型边界扩展逻辑
        /// </summary>
        protected virtual void AutoDealDynamicModel()
        {
            // Only 2D objects (RectTransform) are checked.
            if (GetOperateGizmoType() != OperateGizmoTypes.Type2D)
                return;
            int count = 0;

            // Skinned meshes count only with an Animator that has a controller, or with an
            // Animation that is playing its clip when Start runs.
            SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0)
            {

                Animator animator = GetComponentInChildren<Animator>();
                if (animator != null && animator.runtimeAnimatorController != null)
                {
                    count += 1;
                }

                Animation animation = GetComponentInChildren<Animation>();
                if (animation != null && animation.clip != null && animation.isPlaying)
                {
                    count += 1;
                }
            }

            ParticleSystemRenderer[] particelsRenderers = GetComponentsInChildren<ParticleSystemRenderer>();
            if (particelsRenderers != null && particelsRenderers.Length > 0)
            {
                count += 1;
            }

            // One or more animated or particle parts adds a ModelBoundsRange to this object.
            // Example: a skinned mesh plus particles gives count 2 and one component.
            if (count > 0)
            {
                gameObject.AddComponent<ModelBoundsRange>();
            }
        }
    }
}
