using UnityEngine;

namespace Capture
{
    /// <summary>
    /// Makes the capture objects: each on a new object of its own (a capture component brings its camera with it).
    /// </summary>
    public static class CaptureFactory
    {
        public static T CreateCapture<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        /// <summary>
        /// A thumbnail camera: a camera with ShotForCapture, the object to shoot placed in front of it.
        /// </summary>
        public static ShotForCapture CreateShotCam()
        {
            GameObject cam = new GameObject("ShotCam", typeof(Camera));
            ShotForCapture shot = cam.AddComponent<ShotForCapture>();
            shot.setway = ShotForCapture.PosSetWay.ObjUseOffset;
            shot.PosOffset = new Vector3(0, 0, 3);
            return shot;
        }
    }
}
