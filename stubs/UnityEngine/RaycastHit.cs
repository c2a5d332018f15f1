// Stands in for Unity's UnityEngine.RaycastHit: what a physics query found; the stand-in's queries find nothing, so it stays empty.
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
