using UnityEngine;

namespace ImageBgComponent
{
    public static class Utils
    {
        /// <summary>
        /// Corners of the camera's view rectangle at the given distance in front of it, for the given
        /// aspect (width / height): top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        public static Vector3[] GetCorners(Camera theCamera, float distance, float aspect)
        {
            Transform tx = theCamera.transform;
            Vector3[] corners = new Vector3[4];

            float halfFOV = (theCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad;
            float height = distance * Mathf.Tan(halfFOV);
            float width = height * aspect;

            corners[0] = tx.position - tx.right * width + tx.up * height + tx.forward * distance;
            corners[1] = tx.position + tx.right * width + tx.up * height + tx.forward * distance;
            corners[2] = tx.position - tx.right * width - tx.up * height + tx.forward * distance;
            corners[3] = tx.position + tx.right * width - tx.up * height + tx.forward * distance;

            return corners;
        }
    }
}
