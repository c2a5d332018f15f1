using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The camera the editor views the scene with and draws gizmos for: the main camera given to
    /// CameraManager.
    /// </summary>
    public class EditorCamera : MonoSingletonBase<EditorCamera>
    {
        public Camera Camera
        {
            get { return CameraManager.Instance.MainCam; }
        }
    }
}
