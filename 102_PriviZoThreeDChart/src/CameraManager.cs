/*
 * Lazily finds and caches the main camera (Camera.main) and the scene object named "roleCamera".
 * Unity's null check treats a destroyed object as null, so each getter searches again when its
 * cached object was destroyed or never found.
 */
using UnityEngine;
namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// 获取UI相机类
    /// </summary>
    internal class CameraManager
    {
        private static Camera _mainCamera;

        /// <summary>
        /// 获取主相机
        /// </summary>
        /// <returns></returns>
        public static Camera MainCamera
        {
            get
            {
                if (_mainCamera == null)
                {
                    _mainCamera = Camera.main;
                }
                return _mainCamera;
            }
        }

        private static GameObject _roleCamera;

        /// <summary>
        /// 获取角色相机
        /// </summary>
        /// <returns></returns>
        public static GameObject RoleCamera
        {
            get
            {
                if (_roleCamera == null)
                {
                    _roleCamera = GameObject.Find("roleCamera");
                }
                return _roleCamera;
            }
        }

    }
}
