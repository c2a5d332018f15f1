/*
 * Drives an orbit camera around a target model from EasyTouch swipes and pinches, the mouse wheel
 * and public gesture calls. Init centres the model, derives a distance range from its bounds and
 * reports that range to listeners. After that, the inputs mostly change shared state:
 * _moveQotation, _distance and _isBeginMove. LateUpdate eases the camera toward the point
 * _distance behind the target along _moveQotation while _isBeginMove is true. A one-finger swipe
 * clears that flag and moves the camera itself through RotationByDelta. Init must run before any
 * input, because the handlers use _cameraTransform and the range fields it sets.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using SylaTec;
using Object = UnityEngine.Object;

namespace EltaTix
{
    /// <summary>
    /// 基于EasyTouch 简单Touch输入系统 摄像机控制组件
    /// 华丽丽的分割线-----------------------------------------------------------
    ///支持PC端鼠标手势操作效果:
    ///     鼠标滚轮向前，摄像机拉低镜头，鼠标滚轮向后，摄像机拉远镜头
    ///     鼠标左键：平移摄像机相应的角度
    /// 华丽丽的分割线-----------------------------------------------------------
    ///支持Touch输入操作效果:
    /// 	Touch 一个手指滑动，控制摄像机左右旋转
    ///		Touch 两个手指 放大 缩小，摄像机镜头的拉近拉远。
    /// </summary>
    public partial class CameraViewEasyTouch : MonoBehaviour, IOperateControlCamera
    {
        /// <summary>
        /// Turns off twist and turns on pinch in EasyTouch, and places the camera at the origin
        /// with no rotation. It then sizes the orbit from the target's renderers and raises the
        /// distance range for listeners.
        /// </summary>
        public void Init(Transform camera, Transform target)
        {
            EasyTouch.SetEnableTwist(false);
            EasyTouch.SetEnablePinch(true);
            EasyTouch.SetTwoFingerPickMethod(EasyTouch.TwoFingerPickMethod.Finger);
            _target = target;
            _cameraTransform = camera;
            _camera = camera.GetComponent<Camera>();
            _cameraTransform.position = Vector3.zero;
            _cameraTransform.rotation = Quaternion.identity;
            // Passing true shifts each direct child of the target by the measured bounds centre,
            // so the model sits around the pivot the camera orbits.
            Bounds bounds = ToCenter(_target, true);
            float max = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
            // The distance is the largest bounds side divided by the tangent of two thirds of the
            // field of view. For example, a 60 degree view gives tan 40° ≈ 0.84, so a largest side
            // of 2 gives about 2.38.
            _distance = max / Mathf.Tan(CameraManager.MainCamera.fieldOfView / 1.5f * Mathf.Deg2Rad);
            // A target with no renderers has zero-size bounds and gives 0 here; 0.5 keeps the
            // range below from collapsing to zero.
            if (_distance == 0)
            {
                _distance = 0.5f;
            }
            // The range runs from one fifth to twice the fitted distance, and the zoom speed is
            // half of it. With 2.38 that is 0.48 to 4.77 and a speed of 1.19.
            _minDistance = _distance / 5;
            _maxDistance = _distance * 2;
            _mSpeed = _distance / 2;
            // Each call adds twice the fitted distance to the far clip plane.
            CameraManager.MainCamera.farClipPlane = CameraManager.MainCamera.farClipPlane + _distance * 2;
            // The start view is the initial angle with its yaw mirrored, here Euler(30, 320, 0);
            // OnRestRotation and RestRotation rebuild the same value.
            _moveQotation = Quaternion.Euler(_initAngle.x, 360 - _initAngle.y, _initAngle.z);
            _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
            // The distance actually used is the middle of the range, 1.2 times the fitted
            // distance, e.g. (0.48 + 4.77) / 2 ≈ 2.62.
            _distance = (_minDistance + _maxDistance) * 0.5f;
            ModelInitScrollDistanceEventArgs args = new ModelInitScrollDistanceEventArgs();
            args.distance = _distance;
            args.minDistance = _minDistance;
            args.maxDistance = _maxDistance;
            ModelInfoEventManager.Instance.InitScrollDistanceWeakEvent.Raise(this, args);
            _isBeginMove = true;
            InitMoveRect(null);
        }

        /// <summary>
        /// With a panel, its layout is rebuilt first so the width and height read are current. With
        /// null, the screen size is used and _targetMoveRect keeps its earlier value.
        /// </summary>
        public void InitMoveRect(Transform targetRect)
        {
            if (targetRect)
            {
                _targetMoveRect = targetRect;
                RectTransform rectTransform = targetRect as RectTransform;
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
                _moveRectWidth = rectTransform.rect.width;
                _moveRectHeight = rectTransform.rect.height;
            }
            else
            {
                _moveRectWidth = Screen.width;
                _moveRectHeight = Screen.height;
            }
        }

        /// <summary>
        /// Measures the renderers under parent in an unposed form: position, rotation and scale are
        /// reset, then restored afterwards. The bounds start at the mean of the renderer centres
        /// and grow to enclose every renderer.
        /// </summary>
        private static Bounds ToCenter(Transform parent, bool ajustChild = false)
        {
            Vector3 pos = parent.position;
            Quaternion rot = parent.rotation;
            Vector3 scale = parent.localScale;
            parent.position = Vector3.zero;
            parent.rotation = Quaternion.Euler(Vector3.zero);
            parent.localScale = Vector3.one;
            Vector3 center = Vector3.zero;
            var renderers = parent.gameObject.GetComponentsInChildren<Renderer>();
            foreach (var meshRenderer in renderers)
            {
                center += meshRenderer.bounds.center;
            }
            // Max with 1 avoids dividing by zero when there are no renderers, leaving the centre
            // at zero.
            center /= Mathf.Max(1, renderers.Length);
            var bounds = new Bounds(center, Vector3.zero);
            foreach (var meshRenderer in renderers)
            {
                bounds.Encapsulate(meshRenderer.bounds);
            }
            parent.position = pos;
            parent.rotation = rot;
            parent.localScale = scale;
            if (ajustChild)
            {
                foreach (Transform transform in parent)
                {
                    transform.position = transform.position - bounds.center;
                }
            }
            return bounds;
        }

        /// <summary>
        /// Sets the layer on go and the child objects GetComponentsInChildren returns; any
        /// exception is logged rather than thrown.
        /// </summary>
        private void SetGoLayers(GameObject go, int layer)
        {
            try
            {
                Transform[] transforms = go.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transforms.Length; i++)
                {
                    transforms[i].gameObject.layer = layer;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Each handler added here is removed in OnDisable, so a disabled component reacts to no
        /// gestures, wheel-distance or reset events.
        /// </summary>
        void OnEnable()
        {
            EasyTouch.On_SwipeStart += OnEasySwipeStart;
            EasyTouch.On_Swipe += OnRotationSwipe;
            EasyTouch.On_SwipeEnd += OnEasySwipeEnd;
            EasyTouch.On_PinchIn += OnEasyPinchIn;
            EasyTouch.On_PinchOut += OnEasyPinchOut;
            ModelInfoEventManager.Instance.OnScrollWhellEventHandler += OnScrollWhellDistance;
            ModelInfoEventManager.Instance.OnRestRotationEventHandler += OnRestRotation;
        }

        private void OnRestRotation(object sender, EventArgs e)
        {
            _isBeginMove = true;
            _moveQotation = Quaternion.Euler(_initAngle.x, 360 - _initAngle.y, _initAngle.z);
        }

        /// <summary>
        /// Takes the distance from the event without clamping and raises no distance-change event;
        /// a value approximately equal to the current one is ignored.
        /// </summary>
        private void OnScrollWhellDistance(object sender, ModelScrollWhellEventArgs e)
        {
            if (Mathf.Approximately(e.value,_distance))
            {
                return;
            }
            _distance = e.value;
        }

        void OnDisable()
        {
            EasyTouch.On_Swipe -= OnRotationSwipe;
            EasyTouch.On_SwipeStart -= OnEasySwipeStart;
            EasyTouch.On_SwipeEnd -= OnEasySwipeEnd;
            EasyTouch.On_PinchIn -= OnEasyPinchIn;
            EasyTouch.On_PinchOut -= OnEasyPinchOut;
            ModelInfoEventManager.Instance.OnScrollWhellEventHandler -= OnScrollWhellDistance;
            ModelInfoEventManager.Instance.OnRestRotationEventHandler -= OnRestRotation;
        }

        /// <summary>
        /// Multi-finger swipes are left to the pinch handlers. A one-finger swipe stops
        /// LateUpdate's easing so the swipe alone moves the camera.
        /// </summary>
        private void OnEasySwipeStart(Gesture gesture)
        {
            if (gesture.touchCount > 1)
            {
                return;
            }
            _isBeginMove = false;
        }

        /// <summary>
        /// A one-finger swipe turns the camera round the target by the finger's move since the last frame, its
        /// vertical part as the first delta and its horizontal part as the second, as GestureRoation passes them.
        /// </summary>
        private void OnRotationSwipe(Gesture gesture)
        {
            if (gesture.touchCount > 1)
            {
                return;
            }
            RotationByDelta(gesture.deltaPosition.y, gesture.deltaPosition.x);
        }

        /// <summary>
        /// The first argument changes pitch and the second changes yaw, each scaled by 0.1. For
        /// example, a first delta of 20 lowers pitch by 2 degrees, and pitch is then held within
        /// -50 to 50. The camera moves a Time.deltaTime * 2 share toward the orbit point, about 3
        /// percent per call at 60 frames per second.
        /// </summary>
        private void RotationByDelta(float deltaX, float deltaY)
        {
            // _m_x and _m_y start at zero and the reset handlers leave them unchanged, so swipes
            // carry on from the last swiped angles rather than from the start view.
            _m_x += deltaY * _xSpeed;
            _m_y -= deltaX * _ySpeed;
            _m_y = ClampAngle(_m_y, _yMinLimit, _yMaxLimit);
            _moveQotation = Quaternion.Euler(_m_y, _m_x, 0);
            Vector3 vector = new Vector3(0.0f, 0.0f, -_distance);
            Vector3 position = (_target != null? _target.position : Vector3.zero) + _moveQotation * vector;
            _cameraTransform.rotation = Quaternion.Lerp(_cameraTransform.rotation, _moveQotation, Time.deltaTime * _damping);
            _cameraTransform.position = Vector3.Lerp(_cameraTransform.position, position, Time.deltaTime * _damping);
        }

        /// <summary>
        /// Wraps only once by 360 before clamping; with limits of -50 and 50, 370 becomes 10 and
        /// 200 becomes 50.
        /// </summary>
        private float ClampAngle(float angle, float min, float max)
        {
            if (angle < -360f)
                angle += 360f;
            if (angle > 360f)
                angle -= 360f;
            return Mathf.Clamp(angle, min, max);
        }

        /// <summary>
        /// Easing resumes when a one-finger swipe ends, so LateUpdate finishes the move toward the
        /// last swiped rotation.
        /// </summary>
        private void OnEasySwipeEnd(Gesture gesture)
        {
            if (gesture.touchCount > 1)
            {
                return;
            }
            _isBeginMove = true;
        }

        /// <summary>
        /// Pinch in increases the distance and pinch out lowers it. Both are scaled by frame time
        /// and _mSpeed and clamped to the range before listeners are told.
        /// </summary>
        private void OnEasyPinchIn(Gesture gesture)
        {
            if (!(gesture.touchCount == 2))
            {
                return;
            }
            _distance += gesture.deltaPinch * Time.deltaTime * _mSpeed;
            _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
            OnDistanceChangeEvent(_distance);
        }

        private void OnEasyPinchOut(Gesture gesture)
        {
            if (!(gesture.touchCount == 2))
            {
                return;
            }
            _distance -= gesture.deltaPinch * Time.deltaTime * _mSpeed;
            _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
            OnDistanceChangeEvent(_distance);
        }

        /// <summary>
        /// Runs after the frame's Update calls. Nothing happens without a target, and nothing moves
        /// while a swipe holds _isBeginMove false.
        /// </summary>
        void LateUpdate()
        {
            if (_target == null)
            {
                return;
            }
            _mousePosition = Input.mousePosition;
            if (_isBeginMove)
            {
                //改PC鼠标滚轮操作方式
                float wheel = Input.GetAxis("Mouse ScrollWheel");
                // Reads _targetMoveRect every frame while easing; without a rect the Screen-size
                // fallback is measured from the screen origin.
                Vector3 anchoredPosition = Vector3.zero;
                if (_targetMoveRect != null)
                {
                    anchoredPosition = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, _targetMoveRect.position);
                    // The panel's screen point is lowered by 200 pixels before the bounds test
                    // below.
                    anchoredPosition.y -= 200;
                }
                // The wheel zooms only when the pointer's x lies between 0 and the panel's x plus
                // its width, and its y lies within the panel height above the lowered point.
                if (wheel != 0 && _mousePosition.x >= 0 && _mousePosition.x <= anchoredPosition.x + _moveRectWidth
                && _mousePosition.y >= anchoredPosition.y && _mousePosition.y <= _moveRectHeight + anchoredPosition.y)
                {
                    {
                        // Scrolling forward gives a positive axis value and brings the camera
                        // closer.
                        _distance -= wheel * _mSpeed;
                        _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
                        OnDistanceChangeEvent(_distance);
                    }
                }
                Vector3 vector = new Vector3(0.0f, 0.0f, -_distance);
                Vector3 position = _moveQotation * vector + _target.position;
                // Easing here uses half the damping that swipes use.
                _cameraTransform.rotation = Quaternion.Lerp(_cameraTransform.rotation, _moveQotation, Time.deltaTime * _damping*0.5f);
                _cameraTransform.position = Vector3.Lerp(_cameraTransform.position, position, Time.deltaTime * _damping*0.5f);
            }
        }

        private void RestRotation()
        {
            _isBeginMove = true;
            _moveQotation = Quaternion.Euler(_initAngle.x, 360 - _initAngle.y, _initAngle.z);
        }

        /// <summary>
        /// Adds rot to the camera's present Euler angles as the new target rotation, and lets
        /// LateUpdate ease there.
        /// </summary>
        public void Roation(Vector3 rot)
        {
            _isBeginMove = true;
            _moveQotation = Quaternion.Euler(_cameraTransform.rotation.eulerAngles + rot);
        }
        /// <summary>
        /// The arguments go in swipe order, rot.y then rot.x. RotationByDelta does not read
        /// _isBeginMove, so the flag's net effect is that easing stays on afterwards and LateUpdate
        /// continues the move.
        /// </summary>
        public void GestureRoation(Vector3 rot)
        {
            _isBeginMove = false;
            RotationByDelta(rot.y, rot.x);
            _isBeginMove = true;
        }

        /// <summary>
        /// A positive pinch.x moves the camera away, like pinch in.
        /// </summary>
        public void GesturePinch(Vector3 pinch)
        {
            _distance += pinch.x * Time.deltaTime * _mSpeed;
            _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
            OnDistanceChangeEvent(_distance);
        }

        /// <summary>
        /// Only the orbit centre changes; the distance range from Init stays as it was.
        /// </summary>
        public void SetTarget(Transform target)
        {
            _target = target;
        }

        private void OnDistanceChangeEvent(float distance)
        {
            ModelDistanceChangeEventArgs modelDistanceChangeEventArgs = new ModelDistanceChangeEventArgs();
            modelDistanceChangeEventArgs.distance = distance;
            ModelInfoEventManager.Instance.DistanceChangeWeakEvent.Raise(this, modelDistanceChangeEventArgs);
        }

        #region 成员变量

        private Transform _target;
        /// <summary>
        /// Pitch 30 and yaw 40; the yaw is applied as 320 in the start view.
        /// </summary>
        private readonly Vector3 _initAngle = new Vector3(30, 40, 0);
        private float _yMinLimit = -50f;
        private float _yMaxLimit = 50f;
        /// <summary>
        /// Init replaces these three defaults with values derived from the model's bounds.
        /// </summary>
        private float _distance = 2;//在场景显示时，摄像机默认的html3view高度
        private float _minDistance = 2;//摄像机最低点
        private float _maxDistance = 10;//摄像机最高点
        private float _mSpeed = 10;//摄像机视图变化速度
        private float _xSpeed = 0.1f;
        private float _ySpeed = 0.1f;
        private Quaternion _moveQotation;
        private Transform _cameraTransform;
        private Camera _camera;
        private float _m_x = 0;
        private float _m_y = 0;
        private float _damping = 2;
        private Vector3 _mousePosition;
        private float _moveRectWidth, _moveRectHeight;
        private Transform _targetMoveRect;
        /// <summary>
        /// True lets LateUpdate ease the camera; it is false while a one-finger swipe is in
        /// progress.
        /// </summary>
        private bool _isBeginMove = false;
        #endregion
    }
}
