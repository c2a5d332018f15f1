using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Picks objects by their shapes rather than their colliders: asks every registered
    /// MouseEventHandler whether the screen point falls on it (mesh or pixel test) and takes the
    /// hit nearest the camera.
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
            MouseEventHandler picked = null;
            float nearest = float.MaxValue;
            foreach (MouseEventHandler handler in OperationManager.Instance.EventHandlers.ToArray())
            {
                if (handler == null || !handler.isActiveAndEnabled || (layerMask & (1 << handler.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 worldPoint;
                if (handler.IsGameObjectSelected(screenPosition, camera, out worldPoint, true))
                {
                    float distance = (worldPoint - camera.transform.position).sqrMagnitude;
                    if (distance < nearest)
                    {
                        nearest = distance;
                        picked = handler;
                    }
                }
            }
            return picked;
        }
    }
}
