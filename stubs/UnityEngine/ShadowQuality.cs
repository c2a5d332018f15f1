// Stands in for Unity's UnityEngine.ShadowQuality: which shadows QualitySettings allows (kept only).
namespace UnityEngine
{
    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2,
    }
}
