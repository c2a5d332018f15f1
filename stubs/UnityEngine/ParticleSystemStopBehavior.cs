// Stands in for Unity's UnityEngine.ParticleSystemStopBehavior: what ParticleSystem.Stop does with live particles.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }
}
