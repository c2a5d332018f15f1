/*
 * Central lookup for cameras: UICamera and MainCamera find their camera on first use and cache it,
 * and a shared list collects extra cameras registered through AddCullingMaskCamera.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SylaTec
{
    /// <summary>相机管理</summary>
    public class CameraManager
    {
        public static List<Camera> CullingMaskCameras { get; } = new List<Camera>();

        private static Camera _uiCamera;
        /// <summary>UI摄像机</summary>
        public static Camera UICamera
        {
            get
            {
                // Unity's null check is also true for a destroyed camera, so a destroyed or
                // never-found camera triggers a fresh search by object name on the next access.
                if (_uiCamera == null)
                {
                    GameObject uiCameraObj = GameObject.Find("UICamera");
                    if (uiCameraObj != null)
                        _uiCamera = uiCameraObj.GetComponent<Camera>();
                }
                return _uiCamera;
            }
        }

        private static Camera _mainCamera;

        public static Camera MainCamera
        {
            get
            {
                if (_mainCamera == null)
                    _mainCamera = Camera.main;
                return _mainCamera;
            }
        }
        /// <summary>
        /// 添加可以由编辑器控制的相机，
        /// 例如：水面倒影摄像机，模型边缘特效摄像机
        /// </summary>
        public static void AddCullingMaskCamera(Camera camera)
        {
            // Null and already listed cameras are ignored, so each camera appears at most once,
            // and nothing in this class removes entries.
            if(camera != null && !CullingMaskCameras.Contains(camera))
            {
                CullingMaskCameras.Add(camera);
            }
        }
    }
}
