// The chart part's own collider fit for 3D objects (its missing file, written from its caller, ItemBounds).
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public static class BoundsExtensions
    {
        /// <summary>
        /// Fits the object's BoxCollider (added when missing) to the bounds of its and its
        /// children's renderers, in the object's own space.
        /// </summary>
        public static void SetBoxCollider(Transform tran)
        {
            BoxCollider boxCollider = tran.GetComponent<BoxCollider>();
            if (boxCollider == null)
            {
                boxCollider = tran.gameObject.AddComponent<BoxCollider>();
            }
            Renderer[] renderers = tran.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return;
            }
            Bounds bounds = new Bounds(tran.InverseTransformPoint(renderers[0].bounds.center), Vector3.zero);
            foreach (Renderer renderer in renderers)
            {
                Bounds world = renderer.bounds;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = world.center + Vector3.Scale(world.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    bounds.Encapsulate(tran.InverseTransformPoint(corner));
                }
            }
            boxCollider.center = bounds.center;
            boxCollider.size = bounds.size;
        }
    }
}
