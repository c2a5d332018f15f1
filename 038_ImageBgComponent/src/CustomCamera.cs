/*
 * Wraps a Unity camera together with a stored snapshot of its data, so projection values taken
 * while the viewport was full size stay in use after the viewport shrinks. StorageCameraData
 * refreshes the snapshot. GetValidCameraData returns that snapshot directly when the visible-port
 * percentage is 1 or more or nothing is stored yet; below 1 it mixes the snapshot's projection
 * with the live camera pose.
 */
using UnityEngine;

namespace ImageBgComponent
{

    public class CustomCamera
    {
        private Camera _camera;

        private CameraData _storageData;

        private float _percentageOfVisiblePort;

        private Rect _fullCamRect;

        private bool _hasStoraged;

        private Vector2 _displayScale;

        public Vector2 DisplayScale
        {
            get
            {
                return _displayScale;
            }
            set
            {
                _displayScale = value;
            }
        }

        public Rect FullRectNow
        {
            get
            {
                return _fullCamRect;
            }
            set
            {
                _fullCamRect = value;
            }
        }

        public float PercentageOfVisiblePort
        {
            get
            {
                return _percentageOfVisiblePort;
            }
            set
            {
                _percentageOfVisiblePort = value;
            }
        }

        public Camera CameraCmp
        {
            get
            {
                return _camera;
            }
        }

        public CustomCamera(Camera camera)
        {
            _camera = camera;
            // Starts at 1, so GetValidCameraData re-snapshots on each call until a caller lowers
            // it.
            _percentageOfVisiblePort = 1f;
            _fullCamRect = _camera.rect;
            _hasStoraged = false;
            _storageData = new CameraData();
        }

        public void StorageCameraData()
        {
            // Viewport width and height are fractions of the screen; a rect only 0.05 wide is
            // skipped, and the earlier snapshot, _fullCamRect and display scale stay as they were.
            if (_camera.rect.width > 0.1f && _camera.rect.height > 0.1f)
            {
                _hasStoraged = true;
                _storageData.SaveCameraData(_camera);
                _fullCamRect = _camera.rect;
                _displayScale = Vector2.one;
            }
        }

        public CameraData GetValidCameraData()
        {
            if (_percentageOfVisiblePort >= 1f || !_hasStoraged)
            {
                StorageCameraData();
                // Returns the same shared instance every time, so a caller changing its fields
                // changes them for later callers; if nothing was ever stored it holds default
                // values.
                return _storageData;
            }
            CameraData cameraData = new CameraData();
            cameraData.SaveCameraData(_camera);
            cameraData.rect = _storageData.rect;
            cameraData.fov = _storageData.fov;
            cameraData.aspect = _storageData.aspect;
            cameraData.worldToCameraMatrix = _camera.worldToCameraMatrix;
            cameraData.projectionMatrix = _storageData.projectionMatrix;
            cameraData.cameraToWorldMatrix = _camera.cameraToWorldMatrix;
            cameraData.pixelHeight = _storageData.pixelHeight;
            cameraData.pixelWidth = _storageData.pixelWidth;
            cameraData.pixelRect = _storageData.pixelRect;
            // Frustum planes combine the stored projection with the live view matrix, matching the
            // mix of values set above.
            cameraData.planes = GeometryUtility.CalculateFrustumPlanes(_storageData.projectionMatrix * _camera.worldToCameraMatrix);
            return cameraData;
        }
    }

}
