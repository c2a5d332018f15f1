/*
 * Keeps this object in front of a camera at a set distance and sized to the camera's view at that
 * distance. LateUpdate refits only when the camera's field of view, viewport rect, aspect,
 * position or rotation differ from the values saved at the last fit. MoveToPositionOnCurFrame lets
 * callers place the object for a given pose and updates those saved values at the same time.
 */
using UnityEngine;

namespace ImageBgComponent
{
    public class FitInCamera : MonoBehaviour
    {
        public nint MainHwnd;

        /// <summary>
        /// Fraction of the far clip plane used as the distance; with far 1000 and 0.9 the object
        /// sits 900 units ahead. It is read only in SetCamera.
        /// </summary>
        [SerializeField]
        [Range(0.1f, 1f)]
        private float _ratio = 0.9f;

        /// <summary>
        /// World-space upward shift added to Y after placement, up to 240 units.
        /// </summary>
        [Header("Y轴偏移"), SerializeField, Range(0, 240)]
        private float mOffSet = 0;

        [SerializeField]
        private Camera _camera;

        private float _fieldOfView;
        private Vector3 _position;
        private Quaternion _rotation;
        private float _distance = 10f;
        private Rect _viewportRect;

        private Transform _cameraTrans;

        private RectTransform mRectTf;

        // 横竖屏切换 这几行是为了解决切换样片时会出样片黑屏问题 画布尺寸没有随着相机同步更新 但目前会有图片变形
        private float _aspect;

        private void Awake()
        {
            mRectTf = gameObject.GetComponent<RectTransform>();
            SetCamera(Camera.main);
        }

        private void LateUpdate()
        {
            // && binds tighter than ||: it returns when there is no camera transform, or when the
            // pose is unchanged and either the camera is gone or its fov, rect and aspect are
            // unchanged.
            if (_cameraTrans == null || (_camera == null || _fieldOfView == _camera.fieldOfView && _viewportRect == _camera.rect && _aspect == _camera.aspect) && _position == _cameraTrans.position && _rotation == _cameraTrans.rotation)
            {
                return;
            }
            FitByWindow();
        }

        public void SetCamera(Camera camera)
        {
            if (camera != null)
            {
                _camera = camera;
                _cameraTrans = _camera.transform;
                // The distance is fixed here, so later changes to _ratio or to the far clip plane
                // take effect only on the next SetCamera call.
                _distance = _camera.farClipPlane * _ratio;
            }
        }


        public void FitByWindow()
        {

            if (_camera != null)
            {

                // These saved values are what LateUpdate compares against, so the following frames
                // skip refitting unless something changes.
                _fieldOfView = _camera.fieldOfView;
                _viewportRect = _camera.rect;

                _aspect = _camera.aspect;

                _position = _cameraTrans.position;
                _rotation = _cameraTrans.rotation;
                transform.position = _cameraTrans.position + _cameraTrans.forward * _distance;
                transform.position = new Vector3(transform.position.x, transform.position.y + mOffSet, transform.position.z);
                transform.LookAt(_cameraTrans);
                // Ends with the camera's own rotation, so the object faces the same way as the
                // camera.
                transform.rotation = _cameraTrans.rotation;

            }

            FitSize();

        }

        /// <summary>
        /// 不改变相机位置和角度 只把本挂件挂载物体按照新相机的位置和角度进行缩放
        /// </summary>
        private void FitSize()
        {

            Debug.Log("## Uni Output ## module:ImageBg cls:ImageScene func:FitByWindow info: wnd Handler " + MainHwnd);

            float width = 0;
            float height = 0;
            width = Screen.width;
            height = Screen.height;
            Debug.Log("## Uni Output ## module:ImageBg cls:ImageScene func:FitByWindow info: wnd Width " + width);
            Debug.Log("## Uni Output ## module:ImageBg cls:ImageScene func:FitByWindow info: wnd Height " + height);

            if (_camera != null)
            {

                //摄像机视口范围比例且没有范围放大
                Vector3[] corners2 = Utils.GetCorners(_camera, _distance, width / height);

                // Width is the distance between corners 0 and 1 and height between corners 0 and
                // 2, taken at the placement distance using the screen's width-to-height ratio.
                float xWidth = Vector3.Distance(corners2[0], corners2[1]);
                float yHeight = Vector3.Distance(corners2[0], corners2[2]);
                // A RectTransform is sized through sizeDelta; a plain Transform receives the same
                // sizes as its local scale.
                if (mRectTf != null)
                {
                    mRectTf.sizeDelta = new Vector2(xWidth, yHeight);
                }
                else
                {
                    transform.localScale = new Vector3(xWidth, yHeight, 1);
                }

            }
        }

        /// <summary>
        /// 相机变化时 挂件需跟着当前帧位置 一致进行同步挪动
        /// </summary>
        public void MoveToPositionOnCurFrame(Vector3 position, Quaternion quaternion)
        {

            _position = position;
            _rotation = quaternion;

            transform.rotation = quaternion;

            // Uses transform.forward after the rotation has been assigned, so the order of these
            // two assignments matters.
            transform.position = position + transform.forward * _distance;

            transform.position = new Vector3(transform.position.x, transform.position.y + mOffSet, transform.position.z);

            FitSize();

        }

    }
}
