using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Picks objects by their shapes: the colliders the mouse ray hits, nearest first, each asking
    /// its registered MouseEventHandler whether the screen point falls on it (mesh or pixel test).
    /// </summary>
    public class PreciseSelectionManager
    {
        private static PreciseSelectionManager _instance;

        public static PreciseSelectionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PreciseSelectionManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// With precise selection on, starts the manager that passes the pointer to the handlers.
        /// </summary>
        public void Init()
        {
            if (EditorObjectSelection.Instance.UsePreciseSelection)
            {
                PreciseMouseEventManager.Instance.enabled = true;
            }
        }

        /// <summary>
        /// The object of the nearest active handler in the layer mask under the screen position, or null.
        /// </summary>
        public GameObject GetPickedGameObject(int layerMask, Vector2 screenPosition)
        {
            MouseEventHandler handler = GetPickedEventHandler(layerMask, screenPosition);
            return handler != null ? handler.gameObject : null;
        }

        public MouseEventHandler GetPickedEventHandler(int layerMask, Vector2 screenPosition)
        {
            Camera camera = CameraManager.Instance.MainCam;
            if (camera == null)
            {
                return null;
            }
            // The colliders under the point, nearest first; the first whose handler's own shape test agrees is picked.
            foreach (RaycastHit hit in Physics.RaycastAll(camera.ScreenPointToRay(screenPosition), Mathf.Infinity, layerMask))
            {
                MouseEventHandler handler = hit.collider.GetComponentInParent<MouseEventHandler>();
                Vector3 worldPoint;
                if (handler != null && handler.isActiveAndEnabled && OperationManager.Instance.EventHandlers.Contains(handler)
                    && handler.IsGameObjectSelected(screenPosition, camera, out worldPoint, true))
                {
                    return handler;
                }
            }
            return null;
        }
    }
}
