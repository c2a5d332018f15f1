using UnityEngine;

namespace DynamicSkyComponent
{
    /// <summary>
    /// Keeps a page's background video filling a camera's view: the video is set in front of the camera's
    /// pose, facing it, at the distance where its height fills the vertical field of view.
    /// </summary>
    public class FitCamera : MonoBehaviour
    {
        public void Fit(Camera camera, Transform pose)
        {
            if (camera == null || pose == null)
            {
                return;
            }
            float height = Mathf.Abs(transform.lossyScale.y);
            float distance = height * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            transform.position = pose.position + pose.forward * distance;
            transform.rotation = pose.rotation;
        }
    }
}
