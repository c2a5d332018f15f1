// Stands in for Unity's UnityEngine.Rendering.RenderQueue: the render queue numbers the scripts give materials.
namespace UnityEngine.Rendering
{
    public enum RenderQueue
    {
        Transparent = 3000,
    }
}
