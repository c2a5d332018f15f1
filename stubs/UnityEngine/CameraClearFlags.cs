// Stands in for Unity's UnityEngine.CameraClearFlags: how a camera clears (kept only; nothing is drawn).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }
}
