// The shape component's own helper: the handle points of a shape (its missing file, written from its callers).
using UnityEngine;

namespace PriviZo.ShapeComponent
{
    public class MeshHelper
    {
        /// <summary>
        /// The scale-handle points and size of an object from its BoxCollider, in world space.
        /// </summary>
        public static BoundsInfo CalcScalePoints(Transform trans)
        {
            return new BoundsInfo(trans);
        }
    }
}
