/*
 * Tests whether a Bounds box intersects a camera's frustum, recomputing the frustum planes on each
 * call.
 */
using UnityEngine;

namespace Common
{
    public static class BoundsExtensions
    {
        public static bool IsVisibleFrom(this Bounds bounds, Camera camera)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes (camera);
            return GeometryUtility.TestPlanesAABB(planes, bounds);
        }
    }
}
