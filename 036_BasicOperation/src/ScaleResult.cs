using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// One object's scale (or 2D size) before and after a scale step.
    /// </summary>
    public struct ScaleResult
    {
        public GameObject scaleObj;
        public Vector2 prevScale;
        public Vector2 afterScale;
    }
}
