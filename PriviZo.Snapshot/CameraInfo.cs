using UnityEngine;

namespace PriviZo.Snapshot
{
    /// <summary>
    /// How the snapshot camera is set for one snapshot: its pose and its camera settings (Unity's
    /// camera defaults until set).
    /// </summary>
    public class CameraInfo
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor = Color.black;
        public bool orthographic;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
    }
}
