// Stands in for Unity's UnityEngine.MeshCollider: keeps its mesh and convex flag.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public bool convex { get; set; }

        internal override Bounds LocalBounds()
        {
            return sharedMesh == null ? base.LocalBounds() : sharedMesh.bounds;
        }
    }
}
