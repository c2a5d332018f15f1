// Stands in for Unity's UnityEngine.ShadowResolution: the shadow map sizes of QualitySettings (kept only).
namespace UnityEngine
{
    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3,
    }
}
