// Stands in for Unity's UnityEngine.ParticleSystemCurveMode: how a ParticleSystem.MinMaxCurve is read.
namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }
}
