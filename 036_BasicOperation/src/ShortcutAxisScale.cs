/*
 * Scales objects along one edge direction by a fixed world step each time the handle is pressed.
 * Mouse down maps the grabbed edge handle (screen up, down, left or right) onto the local axis of
 * each object that points closest to it. It stores that choice per object in a Scale2DInfo list
 * and immediately calls ChangeScale once. ChangeScale grows or shrinks the chosen axis by the
 * step, or by a size change handed in through dicScaleInfo, applies a minimum size, and shifts the
 * object so the edge opposite the drag stays put. Drag events change nothing; mouse up reports the
 * scale from mouse down against the final one and then clears the per-gesture state.
 */
using System.Collections.Generic;
using UnityEngine;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
using MeshHelper = PriviZo.ShapeComponent.MeshHelper;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace BasicOperation
{
    public class ShortcutAxisScale : ScaleGizmoBehaviour
    {
        #region 变量

        /// <summary>
        /// World distance added to the chosen dimension per call. DISTANCE_SLOWLY is used when
        /// isSlowly is set, and either value turns negative when isExpand is false.
        /// </summary>
        private const float DISTANCE = 0.01f;
        private const float DISTANCE_SLOWLY = 0.004f;
        /// <summary>
        /// When true, only the object's right and up axes and their opposites can match the handle,
        /// so some axis is always picked. When false, forward and back are considered too, but only
        /// axes under 90 degrees from the handle direction qualify.
        /// </summary>
        public bool IgnoreZAxis = true;

        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalScaleObjInfo = null;

        private Camera _mainCamera = null;
        /// <summary>
        /// One entry per object in allObjs order, built on mouse down and dropped on mouse up.
        /// ChangeScale reads prevScaleInfos with the same index.
        /// </summary>
        private List<Scale2DInfo> _scaleInfo = null;

        /// <summary>
        /// Each applied change is appended to these lists; the Vector2 lists keep only the x and y
        /// of each value.
        /// </summary>
        public List<GameObject> objs = new List<GameObject>();
        public List<Vector2> prevScales = new List<Vector2>();
        public List<Vector2> afterScales = new List<Vector2>();

        #endregion

        #region Public Function

        /// <summary>
        /// The info must be a ShortcutAxisScaleGizmoInfo, and the final ChangeScale call applies
        /// one step at once.
        /// </summary>
        public override void OnMouseDownEvent(GizmoInfo info)
        {
            ShortcutAxisScaleGizmoInfo gizmoInfo = info as ShortcutAxisScaleGizmoInfo;

            _mainCamera = CameraManager.Instance.MainCam;
            _scaleInfo = new List<Scale2DInfo>(gizmoInfo.allObjs.Length);
            _dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);

            //遍历所有物体
            for (var i = 0; i < gizmoInfo.allObjs.Length; i++)
            {
                //物体
                var controlTran = gizmoInfo.allObjs[i].transform;

                //记录物体的操作信息
                var controlObjDragDirection = Vector3.zero;

                //记录物体的上一次摄像机平面交点
                var prevPanelCrossPoint = Vector3.zero;

                //记录gizmo的方向
                var gizmoDragDirection = Vector3.zero;
                // Handle direction in world space, taken from the camera. Only the four
                // edge-centre handles are supported; other handles log an error and leave a zero
                // direction.
                switch (gizmoInfo.operateDirection)
                {
                    case GizmoOperateDirection.UpperCenter:
                        gizmoDragDirection = _mainCamera.transform.up;
                        break;

                    case GizmoOperateDirection.LowerCenter:
                        gizmoDragDirection = -_mainCamera.transform.up;
                        break;

                    case GizmoOperateDirection.MiddleLeft:
                        gizmoDragDirection = -_mainCamera.transform.right;
                        break;

                    case GizmoOperateDirection.MiddleRight:
                        gizmoDragDirection = _mainCamera.transform.right;
                        break;

                    default:
                        LogHelper.Log("Axis Scale: not support " + gizmoInfo.operateDirection, LogHelper.LogType.Error);
                        break;
                }

                //记录物体初始的缩放信息
                var localScale = Vector3.one;

                if (controlTran.localScale.x < 0)
                {
                    localScale.x = -localScale.x;
                }

                if (controlTran.localScale.y < 0)
                {
                    localScale.y = -localScale.y;
                }

                //构造物体坐标轴和gizmo坐标轴的绑定对应关系
                Vector3[] directionArray = new Vector3[6];
                directionArray[0] = controlTran.right;
                directionArray[1] = -directionArray[0];
                directionArray[2] = controlTran.up;
                directionArray[3] = -directionArray[2];
                directionArray[4] = controlTran.forward;
                directionArray[5] = -directionArray[4];

                //计算方向夹角
                var minAngleIndex = -1;
                var minAngle = 360f;
                var length = IgnoreZAxis ? 4 : directionArray.Length;
                for (var j = 0; j < length; j++)
                {
                    float angle = Vector3.Angle(gizmoDragDirection, directionArray[j]);
                    // Example: an object turned 30 degrees about the view axis, matched against
                    // camera right, gives 30 degrees to its right axis and 60 and 120 degrees to
                    // up and down, so index 0 (the x axis) wins.
                    if (angle < minAngle && (IgnoreZAxis || (!IgnoreZAxis && angle < 90)))
                    {
                        minAngle = angle;
                        minAngleIndex = j;
                    }
                }

                var isXAxis = false;
                var isCanScale = true;

                //得到物体的方向以及要缩放的轴，并且得到物体的操作向量总值
                if (minAngleIndex > -1)
                {
                    if (minAngleIndex == 0)
                    {
                        isXAxis = true;
                    }
                    else if (minAngleIndex == 1)
                    {
                        isXAxis = true;
                    }
                    else if (minAngleIndex == 2)
                    {
                        isXAxis = false;
                    }
                    else if (minAngleIndex == 3)
                    {
                        isXAxis = false;
                    }
                    else if (minAngleIndex == 4)
                    {
                        isCanScale = false;
                    }
                    else if (minAngleIndex == 5)
                    {
                        isCanScale = false;
                    }

                    //控制物体需要操作的方向
                    controlObjDragDirection = directionArray[minAngleIndex];
                    GetMousePanelPoint(controlTran, _mainCamera, Input.mousePosition, out prevPanelCrossPoint);
                }

                //得到物体的上一次坐标
                Scale2DInfo scaleInfo = new Scale2DInfo();
                scaleInfo.controlObjDragDirection = controlObjDragDirection;
                scaleInfo.prevPanelCrossPoint = prevPanelCrossPoint;
                scaleInfo.gizmoDragDirection = gizmoDragDirection;
                scaleInfo.localScale = localScale;
                scaleInfo.isXAxis = isXAxis;
                scaleInfo.isCanScale = isCanScale;
                scaleInfo.controlTran = controlTran;

                _scaleInfo.Add(scaleInfo);
                _dicOriginalScaleObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
                // The down event carries the current scale as both values.
                _onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localScale, info.allObjs[i].transform.localScale);
            }

            //默认缩放一下
            ChangeScale(info);
        }

        /// <summary>
        /// Dragging only re-sends the down event with the unchanged scale. The loop count comes
        /// from _scaleInfo while objects come from allObjs, so both must have the same length.
        /// </summary>
        public override void OnMouseDragEvent(GizmoInfo info)
        {
            var scaleGizmoInfo = info as ScaleGizmoInfo;

            //遍历每个物体
            for (var i = 0; i < _scaleInfo.Count; i++)
            {
                _onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localScale, info.allObjs[i].transform.localScale);
            }
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
            // Camera and entries are dropped first; the original-scale dictionary is still read in
            // the loop and only cleared after it.
            _mainCamera = null;
            _scaleInfo = null;
            for (int i = 0; i < info.allObjs.Length; i++)
                _onGizmoUp.Invoke(info.allObjs[i], _dicOriginalScaleObjInfo[info.allObjs[i]].localScale, info.allObjs[i].transform.localScale);

            _dicOriginalScaleObjInfo = null;
        }

        #endregion

        #region Private Function

        /// <summary> 缩放 </summary>
        /// <param name="info"></param>
        private void ChangeScale(GizmoInfo info)
        {
            ShortcutAxisScaleGizmoInfo gizmoInfo = info as ShortcutAxisScaleGizmoInfo;

            for (int i = 0; i < _scaleInfo.Count; i++)
            {
                var temp = _scaleInfo[i];

                if (!temp.isCanScale)
                {
                    continue;
                }

                var controlTran = temp.controlTran;

                Vector3 currentMousePanelCrossPoint;
                // The step applies only when GetMousePanelPoint reports success for this object.
                if (GetMousePanelPoint(controlTran, _mainCamera, Input.mousePosition, out currentMousePanelCrossPoint))
                {
                    //如果没有设置比例，使用常规的
                    var distance = gizmoInfo.isSlowly ? (gizmoInfo.isExpand ? DISTANCE_SLOWLY : -DISTANCE_SLOWLY) : (gizmoInfo.isExpand ? DISTANCE : -DISTANCE);

                    var controlObjDragDirection = temp.controlObjDragDirection;
                    var localScale = controlTran.localScale;

                    // For a RectTransform the working values are sizeDelta (with z set to 0)
                    // rather than localScale.
                    var rectTransform = controlTran as RectTransform;
                    if (rectTransform != null)
                    {
                        localScale = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
                    }

                    var isChange = false;

                    //如果需要按照物体原本比例来变化
                    BoundsInfo bounds;
                    // Bounds come from the cache on the info object when it has an entry,
                    // otherwise they are computed now.
                    if (gizmoInfo.dicBoundsInfo == null || !gizmoInfo.dicBoundsInfo.TryGetValue(controlTran, out bounds))
                    {
                        bounds = MeshHelper.CalcScalePoints(controlTran);
                    }

                    //求出控制杆沿轴的投影点到两端点的比例，用于计算应该分配的缩放
                    float distanceRatio = 0.5f;
                    if (temp.isXAxis)
                    {
                        float width = Vector3.Distance(bounds.right, bounds.left);
                        float distanceToLeft = Vector3.Project(controlTran.position - bounds.left, (bounds.right - bounds.left)).magnitude;
                        if (width != 0)
                            distanceRatio = (distanceToLeft) / width;

                        //如果往左
                        if (Vector3.Dot(temp.controlObjDragDirection, -controlTran.right) >= 0)
                            distanceRatio = 1 - distanceRatio;
                    }
                    else
                    {
                        float height = Vector3.Distance(bounds.up, bounds.down);
                        float distanceToLeft = Vector3.Project(controlTran.position - bounds.down, (bounds.up - bounds.down)).magnitude;
                        if (height != 0)
                            distanceRatio = (distanceToLeft) / height;

                        //如果往下
                        if (Vector3.Dot(temp.controlObjDragDirection, -controlTran.up) >= 0)
                            distanceRatio = 1 - distanceRatio;
                    }

                    //边缘按钮操控下，所需要伸长的长度
                    FloatChange change;
                    // A size change already applied elsewhere replaces the fixed step: distance
                    // becomes the world growth implied by new/old times the sign. Example: old 2,
                    // new 3, sign 1 and width 4 give a distance of 2. The size itself is left
                    // alone, and localScale takes the old value so the event reports it as the
                    // before value.
                    if (gizmoInfo.dicScaleInfo != null)
                    {
                        if (gizmoInfo.dicScaleInfo.TryGetValue(controlTran, out change))
                        {
                            isChange = true;
                            if (temp.isXAxis)
                            {
                                distance = change.floatNew / change.floatOld * temp.localScale.x * bounds.width - bounds.width;
                                localScale.x = change.floatOld;
                            }
                            else
                            {
                                distance = change.floatNew / change.floatOld * temp.localScale.y * bounds.height - bounds.height;
                                localScale.y = change.floatOld;
                            }
                        }
                    }

                    bool isSizeChange = false;

                    // Minimum size for this object; a zero vector means no minimum. It is
                    // multiplied by the object's lossy scale before comparison.
                    Vector2 minSize = gizmoInfo.prevScaleInfos[i].minSize;

                    //最小值按世界缩放换算
                    Vector3 lossyScale = controlTran.lossyScale;
                    if (minSize != Vector2.zero)
                    {
                        minSize.x = minSize.x * lossyScale.x;
                        minSize.y = minSize.y * lossyScale.y;
                    }

                    bool needContinue;
                    // Runs at most twice. The first pass applies the change and checks the
                    // minimum; if the new size is at or below it, distance is reset so that width
                    // plus distance equals the minimum, and the change is applied again.
                    // isSizeChange prevents a third pass.
                    do
                    {
                        needContinue = false;

                        //实施更改
                        if (!isChange)
                        {
                            if (rectTransform == null)
                            {
                                //被操作物体分配缩放的时候应该运用缩放比例，不仅仅是要原始的size就行了
                                if (temp.isXAxis)
                                {
                                    // The factor (width + distance) / width scales the starting
                                    // value: a width of 2 and a distance of 0.01 give 1.005.
                                    controlTran.localScale = new Vector3((bounds.width + distance) / bounds.width * localScale.x, localScale.y, localScale.z);
                                }
                                else
                                {
                                    controlTran.localScale = new Vector3(localScale.x, (bounds.height + distance) / bounds.height * localScale.y, localScale.z);
                                }
                            }
                            else
                            {
                                if (temp.isXAxis)
                                {
                                    rectTransform.sizeDelta = new Vector2((bounds.width + distance) / bounds.width * localScale.x, localScale.y);
                                    // A negative size after shrinking past zero is made positive,
                                    // and the mirroring moves into the sign of localScale.
                                    if (rectTransform.sizeDelta.x < 0)
                                    {
                                        rectTransform.sizeDelta = new Vector2(-rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);
                                        rectTransform.localScale = new Vector3(-rectTransform.localScale.x, rectTransform.localScale.y, rectTransform.localScale.z);
                                    }
                                }
                                else
                                {
                                    rectTransform.sizeDelta = new Vector2(localScale.x, (bounds.height + distance) / bounds.height * localScale.y);
                                    if (rectTransform.sizeDelta.y < 0)
                                    {
                                        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, -rectTransform.sizeDelta.y);
                                        rectTransform.localScale =
                                            new Vector3(rectTransform.localScale.x, -rectTransform.localScale.y, rectTransform.localScale.z);
                                    }
                                }
                            }
                        }

                        if (!isSizeChange)
                        {
                            isSizeChange = true;

                            //如果该物体设置了最小值
                            if (minSize != Vector2.zero)
                            {
                                //设置后尺寸值
                                BoundsInfo newBoundsInfo = MeshHelper.CalcScalePoints(controlTran);

                                var canScale = false;

                                //如果缩放后宽度小于minSize的x值
                                if (temp.isXAxis && Mathf.Abs(newBoundsInfo.width) <= Mathf.Abs(minSize.x))
                                {
                                    //获得新的缩放size
                                    distance = Mathf.Abs(minSize.x) - bounds.width;

                                    canScale = true;
                                }

                                //如果缩放后的高度小于minzie的y值
                                if (!temp.isXAxis && Mathf.Abs(newBoundsInfo.height) <= Mathf.Abs(minSize.y))
                                {
                                    //获得新的缩放size
                                    distance = Mathf.Abs(minSize.y) - bounds.height;

                                    canScale = true;
                                }

                                if (canScale)
                                {
                                    needContinue = true;
                                }
                            }
                        }
                    } while (needContinue);

                    Vector3 afterScale;
                    if (rectTransform == null)
                    {
                        afterScale = controlTran.localScale;
                    }
                    else
                    {
                        afterScale = new Vector3(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y, 0);
                    }

                    // Moving the pivot by distance times distanceRatio keeps the opposite edge
                    // fixed. With the pivot on that edge (ratio 0) the object does not move; with
                    // the pivot centred it moves half the growth.
                    controlTran.position = controlTran.position + controlObjDragDirection * distance * distanceRatio;

                    _scaleInfo[i] = temp;

                    // Reports the before value (local scale or sizeDelta) and the after value.
                    onGizmoDrag.Invoke(controlTran.gameObject, localScale, afterScale);
                    objs.Add(controlTran.gameObject);
                    prevScales.Add(localScale);
                    afterScales.Add(afterScale);
                }
            }
        }

        #endregion
    }
}
