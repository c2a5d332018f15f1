// Stands in for Unity's UnityEngine.RenderTextureReadWrite: colour conversion of a render texture (kept only).
namespace UnityEngine
{
    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
    }
}
