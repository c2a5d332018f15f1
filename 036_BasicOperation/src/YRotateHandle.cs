using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// A 3D handle that turns its object about the vertical axis: made from a prefab of the bundle
    /// on the gizmo layer under the object; a press on it starts the turn, moving the mouse
    /// sideways turns the object, the release ends it.
    /// </summary>
    public class YRotateHandle
    {
        /// <summary>
        /// Degrees per pixel of sideways mouse movement.
        /// </summary>
        private const float RotateSpeed = 0.5f;
        private Transform _handleRoot;
        private Vector3 _prevMousePos;

        public bool IsRotating { get; private set; }

        public Transform HandleRoot
        {
            get { return _handleRoot; }
        }

        public void Create(string prefabName, Transform target)
        {
            if (_handleRoot != null || target == null)
                return;
            GameObject prefab = ResourceLoader.Instance.GetAsset<GameObject>(prefabName);
            if (prefab == null)
                return;
            GameObject handle = Object.Instantiate(prefab);
            AppUtility.SetLayer(handle, TagLayerManager.Instance.GizmoLayerIdx, true);
            _handleRoot = handle.transform;
            _handleRoot.SetParent(target, false);
        }

        public void OnLButtonDown()
        {
            if (CameraManager.Instance.MainCam == null || _handleRoot == null || !_handleRoot.gameObject.activeInHierarchy)
                return;
            GameObject hitObj;
            if (SE_BaseFunction.CamareMouseRaycast(CameraManager.Instance.MainCam, out hitObj, TagLayerManager.Instance.GizmoLayerIdx)
                && hitObj.transform.IsChildOf(_handleRoot))
            {
                IsRotating = true;
                _prevMousePos = Input.mousePosition;
            }
        }

        public void OnLButtonUp()
        {
            IsRotating = false;
        }

        public void Update(Transform target)
        {
            if (IsRotating && target != null)
            {
                Vector3 mousePos = Input.mousePosition;
                target.Rotate(Vector3.up, -(mousePos.x - _prevMousePos.x) * RotateSpeed, Space.World);
                _prevMousePos = mousePos;
            }
        }

        public void SetVisible(bool visible)
        {
            if (!visible)
            {
                IsRotating = false;
            }
            if (_handleRoot != null)
            {
                _handleRoot.gameObject.SetActive(visible);
            }
        }

        public void Destroy()
        {
            IsRotating = false;
            if (_handleRoot != null)
            {
                Object.Destroy(_handleRoot.gameObject);
                _handleRoot = null;
            }
        }
    }
}
