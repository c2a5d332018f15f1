/*
 * Makes this object's camera copy another camera's position, rotation and field of view in
 * LateUpdate, after every Update of the frame has moved it. PauseFollow and StartFollow switch the
 * copying off and on; while paused, the object keeps its last pose.
 */
using UnityEngine;

namespace AIAssistant
{
    public class CameraFollow : MonoBehaviour
    {
        /// <summary>
        /// 要跟随的相机
        /// </summary>
        public Camera FollowCamera;
        /// <summary>
        /// 自身的相机
        /// </summary>
        private Camera _camera;
        private bool _isFollow = true;

        void Awake()
        {
            _camera=this.GetComponent<Camera>();
        }

        private void LateUpdate()
        {
            if (FollowCamera != null&&_isFollow)
            {
                this.transform.position = FollowCamera.transform.position;
                this.transform.rotation = FollowCamera.transform.rotation;

                // The field of view is copied only when this object has a Camera; position and
                // rotation are copied either way.
                if (_camera != null)
                {
                    _camera.fieldOfView =FollowCamera.fieldOfView;
                }
            }
        }
        /// <summary>
        /// 暂停跟随
        /// </summary>
        public void PauseFollow()
        {
            _isFollow = false;
        }

        /// <summary>
        /// 继续跟随
        /// </summary>
        public void StartFollow()
        {
            _isFollow = true;
        }
    }
}
