using UnityEngine;

namespace PriviZo.Panorama
{
    /// <summary>
    /// One view of a panorama: the camera at the panorama's centre looking one way, and the page's pose in front of it.
    /// </summary>
    public class PanoramaSceneTrackInfo
    {
        public Vector3 CameraPosition;
        public Vector3 CameraEulerAngles;
        public float CameraFieldOfView;
        public Vector3 Position;
        public Vector3 EulerAngles;
    }
}
