// Stands in for Unity's UnityEngine.Rendering.DefaultReflectionMode: the source of default reflections (kept only).
namespace UnityEngine.Rendering
{
    public enum DefaultReflectionMode
    {
        Skybox = 0,
    }
}
