/*
 * Holds the main editing camera and a second camera that draws only the gizmo layer, both reached
 * through one lazily created instance. Initialize must run first: it stores the main camera, makes
 * sure the camera carries a PhysicsRaycaster, and then builds the gizmo camera either at once or
 * when ResourceLoader reports that loading is complete. IsFacedWithCamera is a separate angle test
 * against any camera's forward axis.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace BasicOperation
{
    public class CameraManager
    {
        private static CameraManager _instance;
        private static object locker = new object();
        private CameraManager() { }
        public static CameraManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The second null check inside the lock stops two threads that both saw null
                    // from creating two instances.
                    lock (locker)
                    {
                        if (_instance == null)
                            _instance = new CameraManager();
                    }
                }
                return _instance;
            }
        }

        private Camera mainCamera;
        private Camera gizmoCam;

        /// <summary>
        /// 主渲染相机
        /// </summary>
        public Camera MainCam
        {
            get
            {
                return this.mainCamera;
            }
        }

        /// <summary>
        /// 辅助的相机，gizmo相机，这个相机会渲染小组件到它的指定图层
        /// 因为只会渲染到指定图层，所以可以给这个相机开高抗锯齿和高分辨率去渲染组件
        /// 而且不会因为高抗锯齿而降低整体效率
        /// </summary>
        public Camera GizmoCam
        {
            get
            {
                return this.gizmoCam;
            }
        }

        /// <summary>
        /// 注入基本操作相机
        /// </summary>
        /// <param name="mainCam"></param>
        public void Initialize(Camera mainCam)
        {
            this.mainCamera = mainCam;

            // 给摄像机添加事件射线
            PhysicsRaycaster raycaster = CameraManager.Instance.MainCam.GetComponent<PhysicsRaycaster>();
            // An existing PhysicsRaycaster is reused, so calling Initialize again adds no second
            // one. The lookup above goes through Instance, which is this same object because the
            // constructor is private, so mainCamera has to be assigned first.
            if (raycaster == null)
                raycaster = CameraManager.Instance.MainCam.gameObject.AddComponent<PhysicsRaycaster>();

            // 加载gizmo辅助相机
            if (ResourceLoader.Instance.HasLoadComplete)
            {
                LoadGizmoCamera();
            }
            else
            {
                // LoadGizmoCamera removes itself from this event once it runs, so the prefab is
                // instantiated once per subscription.
                ResourceLoader.Instance.onLoadResourceComplete += this.LoadGizmoCamera;
            }

        }

        /// <summary>
        /// 加载gizmo辅助相机
        /// </summary>
        private void LoadGizmoCamera()
        {
            GameObject go = ResourceLoader.Instance.GetAsset<GameObject>(Configuration.PFB_GizmoCamera);
            // If the prefab asset is missing, gizmoCam stays null and GizmoCam returns null.
            if (go != null)
            {
                // 实例化
                go = GameObject.Instantiate(go);
                // 设置父物体
                go.transform.SetParent(BasicOperationPlugin.Instance.BasicOperationRoot);
                // 赋值相机
                gizmoCam = go.GetComponent<Camera>();
                // The layer index comes from TagLayerManager, so its Initialize must have run
                // first; before that the index is 0 and the mask is 1. For layer 8 the mask is 1
                // << 8 = 256, so this camera draws that layer alone.
                gizmoCam.cullingMask = 1 << TagLayerManager.Instance.GizmoLayerIdx;
                gizmoCam.allowMSAA = false;
            }

            // This runs on both paths; removing a handler that was never added leaves the event
            // unchanged.
            ResourceLoader.Instance.onLoadResourceComplete -= this.LoadGizmoCamera;
        }

        /// <summary>
        /// 应要求而改动，如果面向相机，从相机面朝（与其说面朝，不如说朝向后方）一方向指向物体与相机朝向（水平面）大于90
        /// 则返回false，否则返回true
        /// </summary>
        /// <param name="cam"></param>
        /// <param name="dirTarget"></param>
        /// <returns></returns>
        public bool IsFacedWithCamera(Camera cam, Vector3 dirTarget)
        {
            bool backof = true;
            Vector3 tempV = cam.transform.forward;
            // Vector3.Angle returns 0 to 180 degrees over the full 3D vectors, with no projection
            // onto a plane. A dirTarget equal to forward gives 0 and true, one exactly sideways
            // gives 90 and is still true, and the opposite direction gives 180 and false.
            float d = Vector3.Angle(dirTarget, tempV);
            if (d <= 90)
            {
                backof = true;
            }
            else
            {
                backof = false;
            }
            return backof;
        }
    }
}
