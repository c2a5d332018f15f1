// Stands in for Unity's UnityEngine.TextureWrapMode: texture wrapping; Repeat is a new texture's default (kept, nothing is sampled).
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }
}
