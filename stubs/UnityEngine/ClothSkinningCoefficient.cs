// Stands in for Unity's UnityEngine.ClothSkinningCoefficient: one cloth vertex's constraint.
namespace UnityEngine
{
    public struct ClothSkinningCoefficient
    {
    }
}
