// Stands in for Unity's UnityEngine.ParticleSystemRenderer: draws a ParticleSystem's particles; none are alive, so its
// bounds are empty at its position (see Renderer.bounds).
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
