using System;
using System.IO;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Orbit ("RPG") camera of CameraController: while a target is set, mouse movement turns the
    /// camera object GObj around the target (bEnableRotate) and the wheel moves it along its view
    /// (bEnableScroll); ResetPos puts the camera back where it was when orbiting began. Speeds come
    /// from the config file (Config/Camera/RGBCameraConfig.json) when it exists.
    /// </summary>
    public class RPGCameraComponent : ICamComponent
    {
        [Serializable]
        private class Config
        {
            public float rotateSpeed = 5f;  // degrees a unit of mouse movement
            public float scrollSpeed = 10f; // units a unit of wheel movement
        }

        public bool bEnableRotate;
        public bool bEnableScroll;
        public GameObject GObj;

        private readonly Config _config = new Config();
        private GameObject _target;
        private bool _hasStart;
        private Vector3 _startPosition;
        private Quaternion _startRotation;

        public void Init(string configPath, bool bRotenbale = false, bool bScrollEnable = false)
        {
            bEnableRotate = bRotenbale;
            bEnableScroll = bScrollEnable;
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(configPath), _config);
            }
        }

        /// <summary>
        /// The object to orbit; null stops orbiting. The camera's place is kept from the first
        /// target on, for ResetPos.
        /// </summary>
        public void SetTarget(GameObject target)
        {
            _target = target;
            if (target != null && GObj != null && !_hasStart)
            {
                _startPosition = GObj.transform.position;
                _startRotation = GObj.transform.rotation;
                _hasStart = true;
            }
        }

        public void Update()
        {
            if (_target == null || GObj == null)
            {
                return;
            }
            Transform cam = GObj.transform;
            Vector3 center = _target.transform.position;
            if (bEnableRotate)
            {
                cam.RotateAround(center, Vector3.up, Input.GetAxis("Mouse X") * _config.rotateSpeed);
                cam.RotateAround(center, cam.right, -Input.GetAxis("Mouse Y") * _config.rotateSpeed);
            }
            if (bEnableScroll)
            {
                cam.position += cam.forward * (Input.GetAxis("Mouse ScrollWheel") * _config.scrollSpeed);
            }
        }

        public void ResetPos()
        {
            if (_hasStart && GObj != null)
            {
                GObj.transform.position = _startPosition;
                GObj.transform.rotation = _startRotation;
            }
            _hasStart = false;
        }
    }
}
