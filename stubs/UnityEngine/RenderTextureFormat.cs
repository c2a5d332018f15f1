// Stands in for Unity's UnityEngine.RenderTextureFormat: render texture layouts the scripts name.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }
}
