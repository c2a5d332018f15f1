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
    }
}
