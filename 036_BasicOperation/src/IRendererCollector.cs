using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Collects the renderers of one kind under a root and adds their bounds to a dynamic model's bounds.
    /// </summary>
    interface IRendererCollector
    {
        void CollectRenderer(Transform root);
        void CalcBounds(DynamicModelBounds bounds);
    }
}
