// Stands in for Unity's UnityEngine.RaycastHit: what a physics query found; the point, normal and distance of the hit and the collider hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Vector2 textureCoord { get { return Vector2.zero; } }

        public Collider collider { get; internal set; }

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }
}
