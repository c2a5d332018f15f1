/*
 * Owns the single root transform under which the assistant's characters sit, and moves, scales and
 * turns it relative to the role camera. Initialize must run first: it creates the root from the
 * launch parameters, and the other methods do nothing while the root is missing. Placement is
 * given in viewport coordinates and converted to world space through the role camera.
 * SetCharacterState can apply a change at once or animate it with DOTween.
 */
using System;
using UnityEngine;

using DG.Tweening;

namespace AIAssistant
{ 
    public class CharacterContainer
    {
        #region Singleton
        private static CharacterContainer _instance;
        private static System.Object _locker = new System.Object();
        public static CharacterContainer Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterContainer();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion Singleton

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        private Transform _container;

        private CharacterContainer() { }

        public Transform Container
        {
            get { return _container; }
        }
        /// <summary>
        /// Defaults to true; this class only stores and returns it.
        /// </summary>
        private bool _canChangeTransStatus = true;
        public bool CanChangeTransStatus
        {
            get { return _canChangeTransStatus; }
            set { _canChangeTransStatus = value; }
        }

        public void Initialize()
        {
            GameObject aiContainer = new GameObject("AI_Roles");
            _container = aiContainer.transform;
            _container.position = AIAssistantManager.Instance.LaunchParams.rolePosition;
            _container.rotation = AIAssistantManager.Instance.LaunchParams.roleRotation;
            _container.localScale = AIAssistantManager.Instance.LaunchParams.roleScale;
            // Keeps the root alive across scene loads, so it outlives the scene that was active
            // when Initialize ran.
            UnityEngine.Object.DontDestroyOnLoad(aiContainer);
        }

        public void SetCharacterPositionToCamera()
        {
            if (_container != null)
            {
                // screenPosition is a viewport point: x and y run 0..1 across the camera view, and
                // z is the distance in front of the camera in world units.
                Vector3 viewPort = AIAssistantManager.Instance.LaunchParams.screenPosition;
                var posTo = AIAssistantManager.Instance.LaunchParams.RoleCamera.ViewportToWorldPoint(viewPort);
                _container.position = posTo;
                _container.localScale = AIAssistantManager.Instance.LaunchParams.roleScale;
                _container.transform.LookAt(AIAssistantManager.Instance.LaunchParams.roleCamera.transform);
                // Blends toward facing the camera by a factor of 10 * deltaTime, e.g. about 0.17
                // at 60 frames per second.
                _container.transform.rotation = Quaternion.Slerp(_container.transform.rotation,
                                                                Quaternion.LookRotation(AIAssistantManager.Instance.LaunchParams.roleCamera.transform.position - _container.transform.position),
                                                                10 * Time.deltaTime);
                // Zeroing the x and z quaternion components keeps only rotation about the vertical
                // axis, so the character stays upright while facing the camera.
                _container.rotation = new Quaternion(0, _container.rotation.y, 0, _container.rotation.w);
            }
        }

        public void SetCharacterState(Vector2 viewPoint, Vector3 scale, Vector3 rotate, float time = 1.0f)
        {
            if (_container != null)
            {
                // Reuses the root's current viewport depth so that only its on-screen x and y
                // change; viewPoint is in viewport units of 0..1.
                Vector3 viewPort = AIAssistantManager.Instance.LaunchParams.RoleCamera.WorldToViewportPoint(_container.position);
                Vector3 screenPoint = new Vector3(viewPoint.x, viewPoint.y, viewPort.z);
                var posTo = AIAssistantManager.Instance.LaunchParams.RoleCamera.ViewportToWorldPoint(screenPoint);
                // A time of exactly 0 applies position, scale and Euler rotation immediately; any
                // other value starts three DOTween tweens that each last time seconds.
                if (time == 0)
                {                    
                    _container.position = posTo;
                    _container.localScale = scale;
                    _container.rotation = Quaternion.identity;                    
                    _container.localRotation = Quaternion.Euler(rotate);
                }
                else
                {
                    _container.DOMove(posTo, time);
                    _container.DOScale(scale, time);
                    _container.DORotate(rotate, time);
                }
            }
        }
    }
}
