/*
 * Draws one axis ring of a rotation gizmo around a selected object and hides the part of the ring
 * that lies behind the object's centre. Awake builds 100 local-space points once, on a circle
 * whose plane depends on Type, and raises the material's render queue. DrawSphere maps those
 * points into the object's space and keeps only the segments whose start is no farther from the
 * camera than the centre. It then replaces the previous VectorLine with a new one. GetRotAngle
 * returns the world euler component that matches Type.
 */
using UnityEngine;
using Vectrosity;

namespace BasicOperation
{
    public class RotationCircle : MonoBehaviour
    {       
        public GIZMOROTDIR Type;
        public Color CircleColor;//圆圈颜色
        public Material CircleMt;
        /// <summary>
        /// Built once in Awake from a radius of 1 × 1, so later changes to the radius fields leave
        /// these points as they are.
        /// </summary>
        private Vector3[] _rotCirclePointsForInLocalSpace;
        /// <summary>
        /// Holds the only live line for this component; DrawSphere destroys it and builds a new one
        /// on every call.
        /// </summary>
        private VectorLine _line;
        #region 私有变量     

        private float _rotCircleRadius = 1f;//圆圈半径
        private float _rotCircleScale = 1f;//scale 1.0
        #endregion
        /// <summary>
        /// 旋转圆圈的半径
        /// </summary>
        public float RotCircleRadius
        {
            get
            {
                return _rotCircleRadius;
            }
        }
        /// <summary>
        /// 旋转圆圈半径的缩放
        /// </summary>
        public float RotCircleRadiusScale
        {
            get
            {
                return _rotCircleScale;
            }
        }

        #region MonoBehaviour生命周期

        void Awake()
        {
            InitSpherePoints();
        }
        #endregion

        #region 私有方法  

        /// <summary>
        /// 初始化点
        /// </summary>
        private void InitSpherePoints()
        {
            _rotCirclePointsForInLocalSpace = CalRotationCirclePointsInLocalSpace();
            if (CircleMt != null) {
                // Each Awake adds another 200 to this material, so components that share it raise
                // the queue cumulatively.
                int rqOffset = CircleMt.renderQueue;
                rqOffset += 200;
                CircleMt.renderQueue = rqOffset;
            }
        }

        /// <summary>
        /// 建立选中时的圆圈（用于改变其方向）
        /// </summary>
        private Vector3[] CalRotationCirclePointsInLocalSpace()
        {
            //旋转线的半径
            float radius = _rotCircleRadius * _rotCircleScale;
            Matrix4x4 apply;
            apply = new Matrix4x4();
            // The base circle lies in the XZ plane. Right turns it 90° about z into the YZ plane,
            // so (cos,0,sin) becomes (0,cos,sin). Up keeps XZ. Any other type turns it 90° about x
            // into the XY plane.
            if (Type == GIZMOROTDIR.Right)          //绕x轴转动
            {
                apply.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 90f), Vector3.one); 
            }
            else if (Type == GIZMOROTDIR.Up)        //绕y轴转动
            {
                apply = Matrix4x4.identity;
            }
            else
            {
                apply.SetTRS(Vector3.zero, Quaternion.Euler(90, 0, 0), Vector3.one); 
            }

            Vector3[] points = new Vector3[100];
            // This gives 99 steps of about 3.64°, so points[99] lands at 360° and repeats
            // points[0], which closes the ring. The factor 0.017453292 converts degrees to
            // radians.
            float eachRadius = 360.0f / (points.Length - 1);
            for (int i = 0; i < points.Length; i++)
            {
                Vector3 point = new Vector3(Mathf.Cos(0.017453292f * eachRadius * i) * radius, 0, Mathf.Sin(0.017453292f * eachRadius * i) * radius);
                point = apply.MultiplyPoint(point);

                points[i] = point;
            }
            return points;
        }

        /// <summary>
        /// 获取选中物体相对世界坐标的旋转角度，用于判断触发了哪个轴向的mouseup
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public float GetRotAngle(GameObject obj)
        {
            float ang = 0f;
            Vector3 rotationeuler = obj.transform.rotation.eulerAngles;//获取选中物体的旋转欧拉角
            // Any Type outside these three cases returns 0. Unity reports these angles in the
            // 0–360 range.
            switch (Type) {
                case GIZMOROTDIR.Forward:
                    ang = rotationeuler.z;
                    break;
                case GIZMOROTDIR.Right:
                    ang = rotationeuler.x;
                    break;
                case GIZMOROTDIR.Up:
                    ang = rotationeuler.y;
                    break;
            }
            return ang;
        }
        /// <summary>
        /// 绘制旋转轴向圆圈，需要更改线段的颜色
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="color"></param>
        public void DrawSphere(GameObject obj, Color color)
        {
            if (obj == null) {
                Debug.Log("## Unity Output DevUser ## cls:RotationCircle func:DrawSphere info: obj is null ");
                return;
            }
            // The distance to the ring's centre is the cut-off. Points nearer than the centre
            // count as the front half.
            float distanceFromCamPosToSphere = GetDisFromCamPosToRotSphere(obj.transform.position);
            var points = GetRotationCirclePointInWorldSpace(obj);
            // Each segment whose start point is visible is kept as a separate pair, so the far
            // half of the ring is not drawn.
            var segments = new System.Collections.Generic.List<Vector3>();
            // Each index i forms the pair (i, i+1), which covers all 99 segments. A segment is
            // kept when its start passes, even if its end lies just beyond the cut-off. Discrete
            // lines draw each pair on its own, so the skipped segments leave gaps.
            for (int i = 0; i < points.Length - 1; i++) {
                Vector3 point = points[i];
                bool visible = IsPointVisible(point, distanceFromCamPosToSphere);
                if (visible) {
                    segments.Add(point);
                    segments.Add(points[i + 1]);
                }
            }

            // The old line is deactivated and destroyed before the new one is made, so only one
            // ring is ever drawn per component.
            if (_line != null) {
                _line.active = false;
                VectorLine.Destroy(ref _line);
            }
            // If no point passes, the array is empty.
            _line = new VectorLine("Rotation Circle", segments.ToArray(), CircleMt, 2f, LineType.Discrete);
            _line.SetColor(color);
            _line.Draw();
        }

        /// <summary>
        /// 获取圆心(物体位置)相对摄像机视角的距离
        /// </summary>
        private float GetDisFromCamPosToRotSphere(Vector3 point)
        {
            // An orthographic view has parallel rays, so depth is measured from the near-clip
            // plane along the view axis. A perspective view uses straight distance to the camera.
            // For example, with the centre 10 away and a radius of 1, a point 9.5 away is kept and
            // one 10.4 away is dropped.
            if (CameraManager.Instance.MainCam.orthographic) {
                Plane plane = new Plane(CameraManager.Instance.MainCam.transform.forward,
                                         CameraManager.Instance.MainCam.transform.position + CameraManager.Instance.MainCam.transform.forward * CameraManager.Instance.MainCam.nearClipPlane);
                float val = plane.GetDistanceToPoint(point);
                return Mathf.Abs(val);
            }
            return (CameraManager.Instance.MainCam.transform.position - point).magnitude;
        }

        /// <summary>
        /// 判断点是否可见：点到摄像机的距离不超过圆心到摄像机的距离
        /// 正交摄像机按到近裁剪面的距离计算，透视摄像机按到摄像机位置的距离计算
        /// </summary>
        /// <param name="point"></param>
        /// <param name="disFromCamPosToSphere"></param>
        /// <returns></returns>
        private bool IsPointVisible(Vector3 point, float disFromCamPosToSphere)
        {
            // Must use the same measure as GetDisFromCamPosToRotSphere, or the comparison mixes
            // plane depth with straight distance.
            if (CameraManager.Instance.MainCam.orthographic) {
                Plane plane = new Plane(CameraManager.Instance.MainCam.transform.forward,
                                         CameraManager.Instance.MainCam.transform.position + CameraManager.Instance.MainCam.transform.forward * CameraManager.Instance.MainCam.nearClipPlane);
                float val = plane.GetDistanceToPoint(point);
                return Mathf.Abs(val) <= disFromCamPosToSphere;
            }
            return (point - CameraManager.Instance.MainCam.transform.position).magnitude <= disFromCamPosToSphere;
        }
        /// <summary>
        /// 计算旋转圆圈在世界坐标中的点
        /// </summary>
        /// <param name="obj"></param>
        private Vector3[] GetRotationCirclePointInWorldSpace(GameObject obj)
        {
            if (obj == null) {
                Debug.Log("## Unity Output DevUser ## cls:RotationCircle func:GetRotationCirclePointInWorldSpace info: obj is null ");
                return null;
            }
            var points = _rotCirclePointsForInLocalSpace;
            Vector3[] worldPoints = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
                worldPoints[i] = obj.transform.TransformPoint(points[i]);
            return worldPoints;
        }
        #endregion
    }
}
