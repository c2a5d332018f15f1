/*
 * Caches the MeshFilters under a root. On each CalcBounds it passes the shared mesh and transform
 * of each filter that still exists to RendererUtility.CalcBoundRange, growing the shared bounds.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 收集固定数组的渲染器
    /// </summary>
    class MeshFilterCollector : IRendererCollector
    {
        private MeshFilter[] _mfArray = null;

        /// <summary>
        /// 记录渲染器
        /// 这里，因为更高的性能，需要约束调用者。
        /// 因为在播放动画的时候，可能在父节点层级上动态的添加移除了新节点，那么你记录渲染器的时候，
        /// 就必须要刷新。
        /// </summary>
        /// <param name="root"></param>
        public void CollectRenderer(Transform root)
        {
            // A snapshot taken once; filters added to the hierarchy later are missed until this is
            // called again.
            _mfArray = root.GetComponentsInChildren<MeshFilter>();
        }

        /// <summary>
        /// 利用收集的渲染器计算边界
        /// </summary>
        /// <param name="bounds"></param>
        public void CalcBounds(DynamicModelBounds bounds)
        {
            if (_mfArray != null)
            {
                for (int i = 0; i < _mfArray.Length; ++i)
                {
                    // Skips entries whose objects were destroyed after collection, since Unity
                    // compares those as null.
                    if (_mfArray[i] == null)
                        continue;

                    RendererUtility.CalcBoundRange(_mfArray[i].sharedMesh, _mfArray[i].transform, bounds);
                }
            }
        }
    }
}
