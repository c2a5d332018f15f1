// Stands in for Unity's UnityEngine.DepthTextureMode: the depth textures a camera would make (kept only).
namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
    }
}
