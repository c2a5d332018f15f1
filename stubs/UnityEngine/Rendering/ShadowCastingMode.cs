// Stands in for Unity's UnityEngine.Rendering.ShadowCastingMode: whether a renderer casts shadows (kept only).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
    }
}
