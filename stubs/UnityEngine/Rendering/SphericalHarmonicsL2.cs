// Stands in for Unity's UnityEngine.Rendering.SphericalHarmonicsL2: ambient lighting coefficients, only kept and handed back.
namespace UnityEngine.Rendering
{
    public struct SphericalHarmonicsL2
    {
    }
}
