// Stands in for Unity's UnityEngine.Collider: keeps its settings; the player simulates no physics, so a ray hits nothing.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider's shape.</summary>
        public Bounds bounds { get { return WorldBounds(LocalBounds()); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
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
