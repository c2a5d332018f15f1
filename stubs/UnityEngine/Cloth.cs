// Stands in for Unity's UnityEngine.Cloth: keeps its constraints and colliders; no cloth is simulated.
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        public ClothSkinningCoefficient[] coefficients { get; set; } = new ClothSkinningCoefficient[0];

        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];

        public ClothSphereColliderPair[] sphereColliders { get; set; } = new ClothSphereColliderPair[0];
    }
}
