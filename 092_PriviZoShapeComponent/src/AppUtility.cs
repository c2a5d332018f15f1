// The shape component's own helper: view corners and the parent's world scale (its missing file, written from its callers).
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public class AppUtility
    {
        /// <summary>
        /// The corners of the camera's view at a distance before it: top-left, top-right,
        /// bottom-left, bottom-right.
        /// </summary>
        public static Vector3[] GetCorners(Camera theCamera, float distance)
        {
            Transform tx = theCamera.transform;
            float height = distance * Mathf.Tan(theCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float width = height * theCamera.aspect;
            Vector3 center = tx.position + tx.forward * distance;
            return new Vector3[]
            {
                center - tx.right * width + tx.up * height,
                center + tx.right * width + tx.up * height,
                center - tx.right * width - tx.up * height,
                center + tx.right * width - tx.up * height,
            };
        }

        /// <summary>
        /// The world scale of the object's parent (one without a parent).
        /// </summary>
        public static Vector3 GetParentScale(Transform trans)
        {
            return trans.parent == null ? Vector3.one : trans.parent.lossyScale;
        }
    }
}
