/*
 * Scales each selected object evenly on all axes from one handle. On mouse down, each object's own
 * screen bounds give the grabbed handle point and the opposite point. Both points and the cursor
 * are lifted onto a plane through the object facing the camera, and their world distance, the unit
 * direction between them and the cursor point are stored. Each drag projects the cursor's movement
 * onto that direction and multiplies the scale recorded at mouse down by the resulting factor, so
 * factors do not compound between steps.
 */
using UnityEngine;
using System.Collections.Generic;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace BasicOperation
{
    /// <summary> 等比例 </summary>
    public class UniformScale : ScaleGizmoBehaviour
    {
        #region 变量

        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalScaleObjInfo = null;

        #endregion

        #region 事件

        /// <summary>
        /// Per-object arrays indexed like allObjs and filled on mouse down.
        /// </summary>
        private float[] realDistance;
        private Vector3[] mouseDownWordPosition;
        private Vector3[] dragDirection;

        private Camera _mainCamera;

        public override void OnMouseDownEvent(GizmoInfo info)
        {
            _mainCamera = CameraManager.Instance.MainCam;

            ScaleGizmoInfo scaleGizmoInfo = info as ScaleGizmoInfo;

            realDistance = new float[scaleGizmoInfo.allObjs.Length];
            mouseDownWordPosition = new Vector3[scaleGizmoInfo.allObjs.Length];
            dragDirection = new Vector3[scaleGizmoInfo.allObjs.Length];

            _dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(scaleGizmoInfo.allObjs.Length);

            //遍历物体
            for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                var tempScaleObjTransInfo = GizmoGeneral.ParseTransfromInfo(scaleGizmoInfo.allObjs[i].transform);
                tempScaleObjTransInfo.localScale = scaleGizmoInfo.allObjs[i].transform.localScale;
                _dicOriginalScaleObjInfo[scaleGizmoInfo.allObjs[i]] = tempScaleObjTransInfo;

                List<GameObject> tempList = new List<GameObject>(1);
                tempList.Add(scaleGizmoInfo.allObjs[i]);

                // Bounds of this object alone, so each object scales from its own handle.
                GizmoControlBounds bounds = GizmoGeneral.GetGizmo2DBounds(tempList, false);
                Vector3 point1 = Vector3.zero;
                Vector3 point2 = Vector3.zero;

                // Any other direction leaves both points at zero, which leads to the distance
                // fallback of 1 and a zero direction.
                switch (scaleGizmoInfo.operateDirection)
                {
                    case GizmoOperateDirection.UpperLeft:
                        point1 = bounds.upperLeft;
                        point2 = bounds.lowerRight;
                        break;

                    case GizmoOperateDirection.LowerRight:
                        point1 = bounds.lowerRight;
                        point2 = bounds.upperLeft;
                        break;

                    case GizmoOperateDirection.UpperCenter:
                        point1 = bounds.upperCenter;
                        point2 = bounds.lowerCenter;
                        break;

                    case GizmoOperateDirection.LowerCenter:
                        point1 = bounds.lowerCenter;
                        point2 = bounds.upperCenter;
                        break;

                    case GizmoOperateDirection.UpperRight:
                        point1 = bounds.upperRight;
                        point2 = bounds.lowerLeft;
                        break;

                    case GizmoOperateDirection.LowerLeft:
                        point1 = bounds.lowerLeft;
                        point2 = bounds.upperRight;
                        break;

                    case GizmoOperateDirection.MiddleLeft:
                        point1 = bounds.middleLeft;
                        point2 = bounds.middleRight;
                        break;

                    case GizmoOperateDirection.MiddleRight:
                        point1 = bounds.middleRight;
                        point2 = bounds.middleLeft;
                        break;
                }

                Ray ray = _mainCamera.ScreenPointToRay(point1);
                // Each screen point becomes a world point on the plane through the object's
                // recorded position, perpendicular to the camera's forward axis.
                MathfHelper.CalPlaneLineIntersectPoint(_mainCamera.transform.forward, _dicOriginalScaleObjInfo[scaleGizmoInfo.allObjs[i]].position, ray.direction, ray.origin, out point1);

                ray = _mainCamera.ScreenPointToRay(point2);
                MathfHelper.CalPlaneLineIntersectPoint(_mainCamera.transform.forward, _dicOriginalScaleObjInfo[scaleGizmoInfo.allObjs[i]].position, ray.direction, ray.origin, out point2);

                //计算真实距离
                ray = _mainCamera.ScreenPointToRay(Input.mousePosition);
                Vector3 afterWorldPosition;
                MathfHelper.CalPlaneLineIntersectPoint(_mainCamera.transform.forward, _dicOriginalScaleObjInfo[scaleGizmoInfo.allObjs[i]].position, ray.direction, ray.origin, out afterWorldPosition);

                realDistance[i] = Vector3.Distance(point1, point2);

                // A zero distance would make the drag factor divide by zero, so 1 is used instead.
                if (realDistance[i] == 0)
                {
                    realDistance[i] = 1;
                }

                mouseDownWordPosition[i] = afterWorldPosition;
                // Unit vector from the opposite point to the handle; movement along it enlarges
                // the object.
                dragDirection[i] = (point1 - point2).normalized;

                _onGizmoDown.Invoke(scaleGizmoInfo.allObjs[i], scaleGizmoInfo.allObjs[i].transform.localScale, scaleGizmoInfo.allObjs[i].transform.localScale);
            }
        }

        public override void OnMouseDragEvent(GizmoInfo info)
        {
            Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);

            for (int i = 0; i < info.allObjs.Length; i++)
            {
                Vector3 curentMouseWorldPosition;
                MathfHelper.CalPlaneLineIntersectPoint(_mainCamera.transform.forward, 
                    _dicOriginalScaleObjInfo[info.allObjs[i]].position, ray.direction, ray.origin, out curentMouseWorldPosition);

                //计算鼠标移动向量在单位方向上的投影
                Vector3 mouseDirection = curentMouseWorldPosition - mouseDownWordPosition[i];
                float projectLength = Vector3.Project(mouseDirection, dragDirection[i]).magnitude;
                float scale = 1;

                //点击拖拽方向和gizmo操作方向同向，应该放大，反之缩小
                if (Vector3.Dot(mouseDirection, dragDirection[i]) >= 0)
                {
                    // The factor counts the projected movement twice, as if both ends moved apart
                    // by it. Example: a distance of 4 and a projection of 1 give 1.5 outward and
                    // 0.5 inward; a projection of 3 inward gives -0.5, which flips the scale.
                    scale = (realDistance[i] + (projectLength * 2)) / realDistance[i];
                }
                else
                {
                    scale = (realDistance[i] - (projectLength * 2)) / realDistance[i];
                }

                // Holds the scale before this step, which the event passes as its before value.
                Vector3 afterScale = info.allObjs[i].transform.localScale;
                GizmoTransfromInfo _transformInfo = _dicOriginalScaleObjInfo[info.allObjs[i]];
                // The factor is applied to the scale from mouse down, not to the current one.
                info.allObjs[i].transform.localScale = _transformInfo.localScale * scale;

                onGizmoDrag.Invoke(info.allObjs[i], afterScale, info.allObjs[i].transform.localScale);
            }
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
            for (int i = 0; i < info.allObjs.Length; i++)
                _onGizmoUp.Invoke(info.allObjs[i], _dicOriginalScaleObjInfo[info.allObjs[i]].localScale, info.allObjs[i].transform.localScale);
        }

        #endregion
    }
}
