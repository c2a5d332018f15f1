// Stands in for Unity's UnityEngine.Collider: keeps its settings and answers a ray by its shape (each kind's Intersect) in world space.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider's shape.</summary>
        public Bounds bounds { get { return WorldBounds(LocalBounds()); } }

        /// <summary>Where the ray enters this enabled, active collider within maxDistance; a ray from inside does not hit it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            Vector3 normal;
            if (!enabled || !gameObject.activeInHierarchy || !Intersect(ray, out distance, out normal) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }

        /// <summary>The distance along the ray to where it enters the shape, and the world normal there.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>A ray against a box of the object's local space: the slabs cut in local space, whose ray parameter is the world distance.</summary>
        internal bool IntersectLocalBox(Ray ray, Bounds box, out float distance, out Vector3 normal)
        {
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformVector(ray.direction);
            Vector3 min = box.min;
            Vector3 max = box.max;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            Vector3 face = Vector3.zero;
            distance = 0f;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-12f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - origin[axis]) / direction[axis];
                float t2 = (max[axis] - origin[axis]) / direction[axis];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    face = Vector3.zero;
                    face[axis] = t1 < t2 ? -1f : 1f;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f)
            {
                return false;
            }
            distance = near;
            normal = WorldNormal(face);
            return true;
        }

        /// <summary>A local face normal in world space (across two tangents, so scaling keeps it square to the face).</summary>
        internal Vector3 WorldNormal(Vector3 local)
        {
            Vector3 u = Vector3.Cross(local, Mathf.Abs(local.x) < 0.9f ? Vector3.right : Vector3.up);
            Vector3 n = Vector3.Cross(transform.TransformVector(u), transform.TransformVector(Vector3.Cross(local, u))).normalized;
            return Vector3.Dot(n, transform.TransformVector(local)) < 0f ? -n : n;
        }

        /// <summary>The distance to where the ray enters a world sphere; false when it misses or starts inside.</summary>
        internal static bool IntersectSphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            Vector3 toOrigin = ray.origin - center;
            float b = Vector3.Dot(ray.direction, toOrigin);
            float c = toOrigin.sqrMagnitude - radius * radius;
            float h = b * b - c;
            distance = h < 0f ? 0f : -b - Mathf.Sqrt(h);
            return h >= 0f && c > 0f && distance >= 0f;
        }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>The world-space box around the eight corners of a local box.</summary>
        internal Bounds WorldBounds(Bounds local)
        {
            Transform t = transform;
            if (t == null)
            {
                return local;
            }
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            }
            return world;
        }
    }
}
