// Stands in for Unity's UnityEngine.Rendering.AmbientMode: how ambient light is computed (kept only).
namespace UnityEngine.Rendering
{
    public enum AmbientMode
    {
        Skybox = 0,
    }
}
