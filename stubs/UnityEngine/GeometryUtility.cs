// Stands in for Unity's UnityEngine.GeometryUtility: view-frustum planes and box-against-planes tests.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>
        /// The six planes of the camera's view volume, normals pointing inwards, in Unity's order: left, right, bottom,
        /// top, near, far. Each is a sum or difference of rows of projection * view (a point is inside when
        /// -w &lt;= x, y, z &lt;= w in clip space).
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        }

        /// <summary>The same six planes for a given world-to-clip matrix (projection * view).</summary>
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
        {
            Plane[] planes = new Plane[6];
            for (int i = 0; i < 6; i++)
            {
                int row = i / 2;
                float sign = i % 2 == 0 ? 1f : -1f;
                Vector3 normal = new Vector3(m[3, 0] + sign * m[row, 0], m[3, 1] + sign * m[row, 1], m[3, 2] + sign * m[row, 2]);
                float length = normal.magnitude;
                planes[i] = new Plane(normal / length, (m[3, 3] + sign * m[row, 3]) / length);
            }
            return planes;
        }

        /// <summary>
        /// True when the box is at least partly on the inner (normal) side of every plane: an exact answer for each plane,
        /// so a box just outside a frustum's corner may still count as inside, as in Unity.
        /// </summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Mathf.Abs(n.x) * extents.x + Mathf.Abs(n.y) * extents.y + Mathf.Abs(n.z) * extents.z;
                if (plane.GetDistanceToPoint(center) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
