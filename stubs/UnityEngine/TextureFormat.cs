// Stands in for Unity's UnityEngine.TextureFormat: the pixel layouts the scripts name (Unity's values).
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14,
    }
}
