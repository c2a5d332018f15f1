using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The bounds of a model (its renderers, else its colliders) and their eight corners.
    /// </summary>
    public class ObjectBoundsMgr
    {
        private static ObjectBoundsMgr _instance;

        public static ObjectBoundsMgr Instance
        {
            get { return _instance ?? (_instance = new ObjectBoundsMgr()); }
        }

        /// <summary>
        /// The world bounds of the renderers under the object; without renderers those of its
        /// colliders; with neither an empty bounds at its position.
        /// </summary>
        public Bounds GetBounds(Transform go)
        {
            Bounds bounds = new Bounds(go.position, Vector3.zero);
            bool hasBounds = false;
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
            {
                if (hasBounds) bounds.Encapsulate(renderer.bounds);
                else bounds = renderer.bounds;
                hasBounds = true;
            }
            if (!hasBounds)
            {
                foreach (Collider collider in go.GetComponentsInChildren<Collider>())
                {
                    if (hasBounds) bounds.Encapsulate(collider.bounds);
                    else bounds = collider.bounds;
                    hasBounds = true;
                }
            }
            return bounds;
        }

        /// <summary>
        /// The eight corners: the top four going round, then the bottom four in the same order.
        /// </summary>
        public List<Vector3> GetVecs(Bounds bounds)
        {
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            return new List<Vector3>()
            {
                new Vector3(min.x, max.y, min.z),
                new Vector3(max.x, max.y, min.z),
                new Vector3(max.x, max.y, max.z),
                new Vector3(min.x, max.y, max.z),
                new Vector3(min.x, min.y, min.z),
                new Vector3(max.x, min.y, min.z),
                new Vector3(max.x, min.y, max.z),
                new Vector3(min.x, min.y, max.z),
            };
        }
    }
}
