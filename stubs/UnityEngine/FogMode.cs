// Stands in for Unity's UnityEngine.FogMode: the fog formula of RenderSettings (kept only).
namespace UnityEngine
{
    public enum FogMode
    {
        ExponentialSquared = 3,
    }
}
