/*
 * Turns mouse drags on a box's side handles into proportional scaling of every object the gizmo
 * controls, while the face opposite the dragged handle stays fixed. On mouse down the handler
 * reads which handle was hit and stores each target's local and lossy scale and an anchor point on
 * the fixed face, in that order, because the anchor needs the stored lossy scale. It also builds a
 * plane that contains the drag axis. Each drag frame casts the mouse ray onto that plane, adds the
 * part of the movement along the handle's axis to a running total, rescales the targets from their
 * stored scales and then moves them back against their anchors. Mouse up resets the running total
 * and clears two of the dictionaries.
 */
using CanvasPlugin;
using System.Collections.Generic;
using UnityEngine;
namespace BasicOperation
{
    /// <summary>
    /// Snap options serialized by Unity; the step has a lower limit of MinStepValue.
    /// </summary>
    [System.Serializable]
    public class ScaleGizmoSnapSettings
    {
        /// <summary>
        /// Lower limit for StepValueInWorldUnits.
        /// </summary>
        public static float MinStepValue
        {
            get { return 0.1f; }
        }

        public bool IsSnappingEnabled
        {
            get { return _isSnappingEnabled; }
            set { _isSnappingEnabled = value; }
        }
        public float StepValueInWorldUnits
        {
            get { return _stepValueInWorldUnits; }
            // Clamps small or negative values, so setting 0.05 or -1 stores 0.1. Values that Unity
            // serialization writes go straight to the field and skip this clamp.
            set { _stepValueInWorldUnits = Mathf.Max(MinStepValue, value); }
        }
        [SerializeField] private bool _isSnappingEnabled = false; // 是否启用吸附？
        [SerializeField] private float _stepValueInWorldUnits = 1.0f; // 指定吸附的步长为 1
    }
    /// <summary>
    /// Gizmo event callback for the scale handles. It works only when OnGMouseDown runs before any
    /// OnGMouseDrag, because the drag reads dictionaries and the plane that the down event fills.
    /// </summary>
    public class ScalerHandler : IGizmoEventAction
    {
        /// <summary>
        /// Supplies ControlledObjects, the set that is measured, scaled and moved as one group.
        /// </summary>
        private CustomGizmo _customGizmo;
        private Vector3 _lastGizmoPickPoint; //Gizmo軸上點選的點(points selected on the gizmo)
        /// <summary>
        /// Static, so every ScalerHandler instance reads and writes the same object; drag reassigns
        /// it from the event's own gizmo.
        /// </summary>
        static GameObject _controledObject;// Gizmo控制的物体(gizmo controlled object)
        // static 因为多个处理类实例共享同一个 _selectedGizmo
        static GameObject _selectedGizmo = null;
        //缩放方向(point Front,Back...)
        private ScalePointDir _scaleDir;
        //for scale
        private float _accumulatedScaleAxisDrag = 0; //累積拖曳量  
        /// <summary>
        /// Built once per press in OnGMouseDown and reused for every drag ray, so the drag plane
        /// does not turn while the object is being scaled.
        /// </summary>
        private Plane _assistPlane;// 辅助平面
        private Transform _pptTrans;//for aligning
        /// <summary>
        /// Normal and point of the last plane built by CreateAssitPlane, kept as fields.
        /// </summary>
        Vector3 _dir;
        Vector3 _pos;

        //存缩放前 物体的lossyscale
        private Dictionary<GameObject, Vector3> _dicOrgTargetLossyScale = new Dictionary<GameObject, Vector3>();
        //存缩放前 物体的loscalscale
        private Dictionary<GameObject, Vector3> _dicOrgTargetScale = new Dictionary<GameObject, Vector3>();
        //用来记录缩放前物体某个点的位置
        private Dictionary<GameObject, Vector3> _dicOriPivotPos = new Dictionary<GameObject, Vector3>();
        //存物体前一帧的位置
        private Dictionary<GameObject, Vector3> _dicTargetPrevPos = new Dictionary<GameObject, Vector3>();
        //存物体当前帧位置
        private Dictionary<GameObject, Vector3> _dicTargetNowPos = new Dictionary<GameObject, Vector3>();



        /// <summary>
        /// Keeps the gizmo whose ControlledObjects every later event works on.
        /// </summary>
        public ScalerHandler(CustomGizmo gizmo)
        {
            _customGizmo = gizmo;
        }

        /// <summary>
        /// Starts a scale gesture: records the handle, the targets' starting state and the first
        /// point hit on the plane.
        /// </summary>
        public void OnGMouseDown(GizmoEventInfo eventData)
        {
            GizmoEventHandler component = eventData.currentGizmo.GetComponent<GizmoEventHandler>();
            _controledObject = component.ControledObject;
            _selectedGizmo = eventData.currentGizmo;
            _pptTrans = _controledObject.transform.parent;
            // Takes the handle number from the gizmo name starting at character index 8; a shorter
            // name or a non-numeric tail throws before any state below changes.
            int index = int.Parse(_selectedGizmo.name.Substring(8));
            //判断当前选中的gizmo的方向(direction of the gizmo currently selected)
            switch (index)
            {
                // Only 0, 1, 2, 3, 5 and 7 are mapped; any other number leaves _scaleDir set to
                // the direction from the previous press.
                case 1:
                    _scaleDir = ScalePointDir.Top;
                    break;
                case 3:
                    _scaleDir = ScalePointDir.Bottom;
                    break;
                case 5:
                    _scaleDir = ScalePointDir.Left;
                    break;
                case 7:
                    _scaleDir = ScalePointDir.Right;
                    break;
                case 0:
                    _scaleDir = ScalePointDir.Front;
                    break;
                case 2:
                    _scaleDir = ScalePointDir.Back;
                    break;
            }
            // Scales must be recorded first, because CalOriTargetPos looks up both scale
            // dictionaries for each target.
            CalOriTargetsScale(_customGizmo.ControlledObjects);
            CalOriTargetsPos(_customGizmo.ControlledObjects);
            // Uses _controledObject and _scaleDir as just set, so it must follow the switch above.
            _assistPlane = CreateAssitPlane();
            #region 处理SRC 缩放 ， 辅助线超出多屏幕会出现乘5 的bug的问题

            Camera mainCam = EditorCamera.Instance.Camera;
            Vector3 mousePosOnCamera = Input.mousePosition;

            // When the camera has a ViewCanvasComp, the raw mouse position is remapped for the
            // current view before the ray is built.
            var viewCanvasComp = mainCam.gameObject.GetComponent<ViewCanvasComp>();
            if (viewCanvasComp != null)
            {
                mousePosOnCamera = viewCanvasComp.GetMousePosByCurView(Input.mousePosition.x, Input.mousePosition.y, Screen.width, Screen.height);
            }

            #endregion
            Ray ray = CameraManager.Instance.MainCam.ScreenPointToRay(mousePosOnCamera);
            float distance;
            // If the ray misses the plane, _lastGizmoPickPoint keeps its old value and the first
            // drag delta is measured from there.
            if (_assistPlane.Raycast(ray, out distance))
                _lastGizmoPickPoint = ray.GetPoint(distance);
        }

        /// <summary>
        /// Works out the world axis of the active handle, measures how far the mouse moved along it
        /// and reapplies scale and position.
        /// </summary>
        public void OnGMouseDrag(GizmoEventInfo eventData)
        {
            GizmoEventHandler component = eventData.currentGizmo.GetComponent<GizmoEventHandler>();
            _controledObject = component.ControledObject;

            // Left's axis serves as the starting value, so it also applies if _scaleDir holds none
            // of the listed cases.
            Vector3 axisDir = -_controledObject.transform.right;
            switch (_scaleDir)
            {
                case ScalePointDir.Right:
                    axisDir = _controledObject.transform.right;
                    break;
                case ScalePointDir.Left:
                    axisDir = -_controledObject.transform.right;
                    break;
                case ScalePointDir.Top:
                    axisDir = _controledObject.transform.up;
                    break;
                case ScalePointDir.Bottom:
                    axisDir = -_controledObject.transform.up;
                    break;
                case ScalePointDir.Front:
                    // Front and Back point opposite to the anchors chosen in CalOriTargetPos, so
                    // dragging a handle away from the box gives a positive amount.
                    axisDir = -_controledObject.transform.forward;
                    break;
                case ScalePointDir.Back:
                    axisDir = _controledObject.transform.forward;
                    break;
            }
            #region 处理SRC 缩放 ， 辅助线超出多屏幕会出现乘5 的bug的问题

            Camera mainCam = EditorCamera.Instance.Camera;
            Vector3 mousePosOnCamera = Input.mousePosition;

            var viewCanvasComp = mainCam.gameObject.GetComponent<ViewCanvasComp>();
            if (viewCanvasComp != null)
            {
                mousePosOnCamera = viewCanvasComp.GetMousePosByCurView(Input.mousePosition.x, Input.mousePosition.y, Screen.width, Screen.height);
            }

            #endregion
            Ray ray = CameraManager.Instance.MainCam.ScreenPointToRay(mousePosOnCamera);
            float distance;
            // A ray parallel to the plane, or one pointing away from it, changes nothing this
            // frame and leaves the last pick point as it was.
            if (_assistPlane.Raycast(ray, out distance))
            {
                Vector3 pickPoint = ray.GetPoint(distance);

                Vector3 holdOnTargetDragVector = pickPoint - _lastGizmoPickPoint; //拖曳向量(Drag vector)
                // Projection onto the unit axis: a movement of (0.3, 0.2, 0) with axisDir (1, 0,
                // 0) gives 0.3, and moving back gives a negative value.
                float axisDragScalar = Vector3.Dot(holdOnTargetDragVector, axisDir); //轴拖曳量(shaft drag amount)

                // The total since mouse down is what ScaleTarget applies to the stored starting
                // scale, so each frame sets an absolute scale rather than building on the last
                // frame's result.
                _accumulatedScaleAxisDrag += axisDragScalar;// 轴拖曳量 有正负
                // Scale comes first, because MoveTarget positions each object from its new lossy
                // scale.
                ScaleTargets(_customGizmo.ControlledObjects);
                MoveTargets(_customGizmo.ControlledObjects);

                // The next frame's delta is measured from here, so only new movement is added to
                // the total.
                _lastGizmoPickPoint = pickPoint;
            }
        }

        public void OnGMouseEnter(GizmoEventInfo eventData)
        {

        }

        public void OnGMouseExit(GizmoEventInfo eventData)
        {

        }

        /// <summary>
        /// Ends the gesture. The lossy-scale dictionary is refilled, not cleared, by the next
        /// CalOriTargetsScale.
        /// </summary>
        public void OnGMouseUp(GizmoEventInfo eventData)
        {
            _accumulatedScaleAxisDrag = 0;
            _dicOrgTargetScale.Clear();
            _dicOriPivotPos.Clear();
        }

        /// <summary>
        /// Plane through the controlled object's position whose normal is one of the object's axes
        /// that is perpendicular to the scale axis.
        /// </summary>
        public Plane CreateAssitPlane()
        {
            GameObject t = _controledObject;
            _dir = CalPlaneDirAlignedWithCamDir(_scaleDir, t);
            _pos = t.transform.position;
            Plane assitPlane = new Plane(_dir, _pos);
            return assitPlane;
        }

        /// <summary>
        /// Of the two local axes perpendicular to the scale axis, returns the one most nearly
        /// parallel to the camera's view direction. The plane then contains the scale axis and
        /// faces the camera as much as it can, so mouse rays meet it at a steep angle.
        /// </summary>
        protected Vector3 CalPlaneDirAlignedWithCamDir(ScalePointDir dir, GameObject target)
        {
            float max = 0;
            // Kept only when both candidates are exactly perpendicular to the view, because max
            // starts at 0 and the test is strict.
            Vector3 resultDir = target.transform.forward;
            Vector3[] testDir = new Vector3[] { Vector3.zero, Vector3.zero };
            switch (dir)
            {
                case ScalePointDir.Right:
                    testDir = new Vector3[] { target.transform.forward, target.transform.up };
                    break;
                case ScalePointDir.Left:
                    testDir = new Vector3[] { target.transform.forward, target.transform.up };
                    break;
                case ScalePointDir.Top:
                    testDir = new Vector3[] { target.transform.forward, target.transform.right };
                    break;
                case ScalePointDir.Bottom:
                    testDir = new Vector3[] { target.transform.forward, target.transform.right };
                    break;
                case ScalePointDir.Front:
                    testDir = new Vector3[] { target.transform.right, target.transform.up };
                    break;
                case ScalePointDir.Back:
                    testDir = new Vector3[] { target.transform.right, target.transform.up };
                    break;
            }
            for (int i = 0; i < 2; i++)
            {
                // The absolute value makes an axis pointing toward or away from the camera count
                // the same.
                float cos = Mathf.Abs(Vector3.Dot(CameraManager.Instance.MainCam.transform.forward, testDir[i]));
                if (cos > max)
                {
                    max = cos;
                    resultDir = testDir[i];
                }
            }

            return resultDir;
        }

        /// <summary>
        /// 计算相关物体一开始的轴心位置
        /// </summary>
        /// <param name="targets"></param>
        private void CalOriTargetsPos(IEnumerable<GameObject> targets)
        {
            foreach (var target in targets)
            {
                CalOriTargetPos(target);
            }
        }

        /// <summary>
        /// Stores the world point on the face opposite the dragged handle, using the starting lossy
        /// scale. For position 0, lossy scale 2, collider size 1 and a Right handle, the anchor is
        /// 1 unit along -right.
        /// </summary>
        private void CalOriTargetPos(GameObject target)
        {
            BoxCollider box = target.GetComponent<BoxCollider>();
            Vector3 size = box.size;
            Vector3 boxCenterOffset = box.center;
            // Throws if CalOriTargetsScale has not recorded this target.
            Vector3 oriTargetScale = _dicOrgTargetScale[target];
            Vector3 oriTargetScaleLossy = _dicOrgTargetLossyScale[target];
            //处理缩放问题， 主要是一开始的大小问题
            Vector3 v = Vector3.zero;
            Vector3 lossyScale;
            lossyScale = Vector3.one;
            // Collider size times lossy scale gives the box's full extent in world units on each
            // axis.
            lossyScale.x = oriTargetScaleLossy.x * size.x;
            lossyScale.y = oriTargetScaleLossy.y * size.y;
            lossyScale.z = oriTargetScaleLossy.z * size.z;
            Vector3 boxCenterOffsetLossy = Vector3.zero;
            // Collider center times lossy scale, component by component, is added to the transform
            // position to give the box center.
            boxCenterOffsetLossy.x = oriTargetScaleLossy.x * boxCenterOffset.x;
            boxCenterOffsetLossy.y = oriTargetScaleLossy.y * boxCenterOffset.y;
            boxCenterOffsetLossy.z = oriTargetScaleLossy.z * boxCenterOffset.z;
            Vector3 pivotPos = target.transform.position + boxCenterOffsetLossy;
            // Each case takes the face away from its handle: Right uses -right and Top uses -up,
            // matching the axis signs in OnGMouseDrag.
            switch (_scaleDir)
            {
                case ScalePointDir.Front:
                    v = pivotPos + lossyScale.z * 0.5f * target.transform.forward.normalized;
                    break;
                case ScalePointDir.Back:
                    v = pivotPos - lossyScale.z * 0.5f * target.transform.forward.normalized;
                    break;
                case ScalePointDir.Right:
                    v = pivotPos - lossyScale.x * 0.5f * target.transform.right.normalized;
                    break;
                case ScalePointDir.Left:
                    v = pivotPos + lossyScale.x * 0.5f * target.transform.right.normalized;
                    break;
                case ScalePointDir.Top:
                    v = pivotPos - lossyScale.y * 0.5f * target.transform.up;
                    break;
                case ScalePointDir.Bottom:
                    v = pivotPos + lossyScale.y * 0.5f * target.transform.up;
                    break;
            }
            _dicOriPivotPos[target] = v;
        }

        /// <summary>
        ///  计算相关缩放物体 的缩放大小 开始前
        /// </summary>
        /// <param name="targets"></param>
        private void CalOriTargetsScale(IEnumerable<GameObject> targets)
        {
            // Both dictionaries are cleared first because Add throws on a key that is already
            // present.
            _dicOrgTargetScale.Clear();
            _dicOrgTargetLossyScale.Clear();
            foreach (var target in targets)
            {
                _dicOrgTargetScale.Add(target, CalOriTargetScale(target, false));
                _dicOrgTargetLossyScale.Add(target, CalOriTargetScale(target));
            }
        }

        /// <summary>
        /// Returns lossyScale by default and localScale when isLossy is false.
        /// </summary>
        private Vector3 CalOriTargetScale(GameObject go, bool isLossy = true)
        {
            if (isLossy)
                return go.transform.lossyScale;
            else
                return go.transform.localScale;
        }
        /// <summary>
        /// Puts every controlled object back against its anchor, including those that ScaleTargets
        /// skipped.
        /// </summary>
        private void MoveTargets(IEnumerable<GameObject> targets)
        {
            foreach (var target in targets)
            {
                MoveTarget(target, Vector3.zero);
            }
        }

        /// <summary>
        /// Places the target so that its box's fixed face stays on the stored anchor. Continuing
        /// the CalOriTargetPos example, a new lossy scale of 3 gives v = 1.5 along right, so the
        /// position becomes 0.5 along right and the left face stays at -1.
        /// </summary>
        public void MoveTarget(GameObject target, Vector3 moveVect)
        {
            Vector3 v = Vector3.zero;

            // Throws for a target that has no anchor, for example when no mouse down came first.
            Vector3 oriPivotPos = _dicOriPivotPos[target];

            BoxCollider temBox = target.GetComponent<BoxCollider>();
            Vector3 size = temBox.size;
            Vector3 boxCenterOffset = temBox.center;

            // This is the scale after ScaleTarget has run, not the stored starting scale.
            Vector3 lossyScale = target.transform.lossyScale * 1f;

            Vector3 boxCenterOffsetLossy = Vector3.zero;

            boxCenterOffsetLossy.x = lossyScale.x * boxCenterOffset.x;
            boxCenterOffsetLossy.y = lossyScale.y * boxCenterOffset.y;
            boxCenterOffsetLossy.z = lossyScale.z * boxCenterOffset.z;

            lossyScale.x *= size.x;
            lossyScale.y *= size.y;
            lossyScale.z *= size.z;

            switch (_scaleDir)
            {
                case ScalePointDir.Front:
                    v = (-target.transform.forward.normalized * lossyScale.z * 0.5f);
                    break;
                case ScalePointDir.Back:
                    v = (target.transform.forward.normalized * lossyScale.z * 0.5f);
                    break;
                case ScalePointDir.Right:
                    v = (target.transform.right.normalized * lossyScale.x * 0.5f);
                    break;
                case ScalePointDir.Left:
                    v = (-target.transform.right.normalized * lossyScale.x * 0.5f);
                    break;
                case ScalePointDir.Top:
                    v = (target.transform.up.normalized * lossyScale.y * 0.5f);
                    break;
                case ScalePointDir.Bottom:
                    v = (-target.transform.up.normalized * lossyScale.y * 0.5f);
                    break;
            }
            // Anchor plus half the new extent gives the box center; subtracting the scaled
            // collider offset turns it back into a transform position.
            Vector3 pos1 = oriPivotPos + v - boxCenterOffsetLossy;
            target.transform.position = pos1;
        }

        /// <summary>
        /// Only objects that PositionHelper.Is3DGameObject accepts get a new scale.
        /// </summary>
        private void ScaleTargets(IEnumerable<GameObject> targets)
        {
            _dicTargetPrevPos.Clear();
            _dicTargetNowPos.Clear();
            foreach (var target in targets)
            {
                //针对于 3D 模型
                if (PositionHelper.Is3DGameObject(target))
                {
                    ScaleTarget(target);
                }
            }
        }

        /// <summary>
        /// Sets the target's localScale from its starting scale and the running drag total, keeping
        /// the starting proportions between the axes.
        /// </summary>
        public void ScaleTarget(GameObject target)
        {
            //原始物体缩放，是一个三维向量
            Vector3 oriTargetScale = _dicOrgTargetScale[target];
            Vector3 oriTargetScaleLossy = _dicOrgTargetLossyScale[target];

            //先得出两者之间的比例
            Vector3 relateScale = new Vector3(oriTargetScaleLossy.x / oriTargetScale.x, oriTargetScaleLossy.y / oriTargetScale.y, oriTargetScaleLossy.z / oriTargetScale.z);

            // World-unit drag distance since mouse down; it may be negative.
            float vectDisScalar = _accumulatedScaleAxisDrag;
            BoxCollider box = target.GetComponent<BoxCollider>();
            Vector3 size = box.size;
            float sizeRadioX = relateScale.x;
            // Converts the drag to a change in local scale along x: the drag divided by the
            // collider size and by the lossy-to-local ratio. With size 1, ratio 2 and a drag of 1,
            // the result is 0.5.
            float scaleImpactX = vectDisScalar / (size.x * sizeRadioX);

            float sizeRadioY = relateScale.y;
            float scaleImpactY = vectDisScalar / (size.y * sizeRadioY);

            float sizeRadioZ = relateScale.z;
            float scaleImpactZ = vectDisScalar / (size.z * sizeRadioZ);

            //把三个轴的位移最大值当作这次轴的偏移的量
            float _scaleImpact = scaleImpactX;
            // The largest of the three impacts is used. For a negative drag and positive divisors,
            // that is the one with the smallest size.
            _scaleImpact = scaleImpactY > _scaleImpact ? scaleImpactY : _scaleImpact;
            _scaleImpact = scaleImpactZ > _scaleImpact ? scaleImpactZ : _scaleImpact;

            //算法是获得向量距离，相加，为距离 ： 类似与物体缩放大小除相对大小，等于隐含的缩放大小， 然后再相加%=》按照比例得到三个维度轴的缩放大小
            Vector3 targetScaleAfter = oriTargetScale;
            // Adds to x, then scales y and z by the same factor x changed by. From (1, 2, 1) with
            // an impact of 0.5, x becomes 1.5, the factor is 1.5, and the scale becomes (1.5, 3,
            // 1.5).
            oriTargetScale.x += _scaleImpact;
            oriTargetScale.y = (oriTargetScale.x / targetScaleAfter.x) * targetScaleAfter.y;
            oriTargetScale.z = (oriTargetScale.x / targetScaleAfter.x) * targetScaleAfter.z;
            // An exact zero scale is replaced with a tiny positive value.
            if (oriTargetScale.x == 0)
            {
                oriTargetScale.x = 0.00001f;
            }
            if (oriTargetScale.y == 0)
            {
                oriTargetScale.y = 0.00001f;
            }
            if (oriTargetScale.z == 0)
            {
                oriTargetScale.z = 0.00001f;
            }

            target.transform.localScale = oriTargetScale;
        }

        /// <summary>
        /// Draws a square in the Scene view: two diagonals and four edges, each half-diagonal as
        /// long as the normal, centered on position and perpendicular to normal, with the normal
        /// drawn as a red ray.
        /// </summary>
        private void DebugDrawPlane(Vector3 position, Vector3 normal)
        {
            Vector3 v3;

            // Crossing with forward would give a zero vector when the normal is forward, so up is
            // used in that case.
            if (normal.normalized != Vector3.forward)
                v3 = Vector3.Cross(normal, Vector3.forward).normalized * normal.magnitude;
            else
                v3 = Vector3.Cross(normal, Vector3.up).normalized * normal.magnitude; ;

            var corner0 = position + v3;
            var corner2 = position - v3;
            // Turning the first half-diagonal 90 degrees around the normal gives the second,
            // perpendicular one.
            var q = Quaternion.AngleAxis(90.0f, normal);
            v3 = q * v3;
            var corner1 = position + v3;
            var corner3 = position - v3;

            Debug.DrawLine(corner0, corner2, Color.green);
            Debug.DrawLine(corner1, corner3, Color.green);
            Debug.DrawLine(corner0, corner1, Color.green);
            Debug.DrawLine(corner1, corner2, Color.green);
            Debug.DrawLine(corner2, corner3, Color.green);
            Debug.DrawLine(corner3, corner0, Color.green);
            Debug.DrawRay(position, normal, Color.red);
        }
        /// <summary>
        /// Returns the center pivot of the target.
        /// </summary>
        /// <returns>The center pivot.</returns>
        /// <param name="target"> Target.</param>
        private Vector3 GetCenterPovit(GameObject target)
        {
            // Center position as computed by PositionHelper for this object.
            Vector3 centerPos = PositionHelper.GetGObjCenterPosition(target);

            // Marks that center with a small red sphere, 0.1 units on each side, through
            // BoundsManager.
            BoundsManager.Instance.TestDrawPrimitiveInPos(centerPos, new Vector3(0.1f, 0.1f, 0.1f), PrimitiveType.Sphere, Color.red);
            return centerPos;
        }

        #region Required by interface IGizmoEventAction which I don't need to implement.


        /// <summary>
        /// Empty; the press state is set up in OnGMouseDown instead.
        /// </summary>
        public void OnGMouseBeginDrag(GizmoEventInfo eventData) { }


        /// <summary>
        /// Empty; changes in whether the handle can be used have no effect here.
        /// </summary>
        public void OnGMouseInteractable(bool isInteractable, GizmoEventInfo eventInfo) { }

        #endregion
    }
}
