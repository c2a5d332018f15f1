using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Scene helpers of the 3D handles.
    /// </summary>
    public static class SE_BaseFunction
    {
        /// <summary>
        /// Casts a ray from the camera through the mouse against the given layer and gives the object hit.
        /// </summary>
        public static bool CamareMouseRaycast(Camera camera, out GameObject hitObject, int layer)
        {
            hitObject = null;
            if (camera == null)
            {
                return false;
            }
            RaycastHit hit;
            if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << layer) && hit.collider != null)
            {
                hitObject = hit.collider.gameObject;
                return true;
            }
            return false;
        }
    }
}
