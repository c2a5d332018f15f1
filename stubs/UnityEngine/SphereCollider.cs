// Stands in for Unity's UnityEngine.SphereCollider: a sphere that keeps its centre and radius and is hit by rays.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        /// <summary>The sphere in world space: its radius grows with the largest axis of the object's scale.</summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 worldCenter = transform.TransformPoint(center);
            bool hit = IntersectSphere(ray, worldCenter, radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z))), out distance);
            normal = hit ? (ray.GetPoint(distance) - worldCenter).normalized : Vector3.zero;
            return hit;
        }

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, Vector3.one * (radius * 2f));
        }
    }
}
