// Stands in for Unity's UnityEngine.CapsuleCollider: a capsule that keeps its centre, radius, height and axis and is hit by rays.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        /// <summary>The capsule's axis: 0 is X, 1 is Y, 2 is Z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The capsule in world space: the ray's entry into its cylinder between the two end centres, or into an end's sphere.</summary>
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 scale = transform.lossyScale;
            float r = 0f;
            for (int i = 0; i < 3; i++)
            {
                r = i == direction ? r : Mathf.Max(r, Mathf.Abs(scale[i]));
            }
            r *= radius;
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            Vector3 worldAxis = transform.TransformDirection(axis);
            float half = Mathf.Max(height * Mathf.Abs(scale[direction]) * 0.5f - r, 0f);
            Vector3 a = transform.TransformPoint(center) - worldAxis * half;
            Vector3 b = a + worldAxis * (2f * half);
            distance = float.MaxValue;
            normal = Vector3.zero;
            float t;
            foreach (Vector3 end in new[] { a, b })
            {
                if (IntersectSphere(ray, end, r, out t) && t < distance)
                {
                    distance = t;
                    normal = (ray.GetPoint(t) - end).normalized;
                }
            }
            // The side: the ray and the axis taken square to the axis, a circle of radius r.
            Vector3 o = ray.origin - a - worldAxis * Vector3.Dot(ray.origin - a, worldAxis);
            Vector3 d = ray.direction - worldAxis * Vector3.Dot(ray.direction, worldAxis);
            float dd = d.sqrMagnitude;
            float h = Vector3.Dot(o, d) * Vector3.Dot(o, d) - dd * (o.sqrMagnitude - r * r);
            if (dd > 1e-12f && h >= 0f && o.sqrMagnitude > r * r)
            {
                t = (-Vector3.Dot(o, d) - Mathf.Sqrt(h)) / dd;
                float along = Vector3.Dot(ray.GetPoint(t) - a, worldAxis);
                if (t >= 0f && along > 0f && along < 2f * half && t < distance)
                {
                    distance = t;
                    normal = (o + d * t).normalized;
                }
            }
            return distance < float.MaxValue;
        }

        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * (radius * 2f);
            size[direction] = Mathf.Max(height, radius * 2f);
            return new Bounds(center, size);
        }
    }
}
