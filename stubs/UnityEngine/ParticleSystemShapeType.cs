// Stands in for Unity's UnityEngine.ParticleSystemShapeType: the emitter shapes the scripts set (kept only).
namespace UnityEngine
{
    public enum ParticleSystemShapeType
    {
        Box = 5,
    }
}
