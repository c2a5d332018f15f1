// Stands in for Unity's UnityEngine.ClothSphereColliderPair: two spheres a cloth collides with as a tapered capsule.
namespace UnityEngine
{
    public struct ClothSphereColliderPair
    {
        public SphereCollider first { get; set; }

        public SphereCollider second { get; set; }
    }
}
