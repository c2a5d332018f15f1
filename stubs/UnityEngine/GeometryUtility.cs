// Stands in for Unity's UnityEngine.GeometryUtility: view-frustum planes and box-against-planes tests.
namespace UnityEngine
{
    public static class GeometryUtility
    {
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
