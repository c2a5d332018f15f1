/*
 * Caches the SkinnedMeshRenderers under a root. On each CalcBounds it bakes each renderer's
 * current deformed pose into RendererUtility.BakeMesh and passes that mesh, with a transform taken
 * from RendererUtility's pool, to RendererUtility.CalcBoundRange.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 收集蒙皮渲染器
    /// </summary>
    class SkinnedMeshRendererCollector : IRendererCollector
    {
        private SkinnedMeshRenderer[] _smrArray = null;

        /// <summary>
        /// 记录蒙皮渲染器
        /// </summary>
        /// <param name="root"></param>
        public void CollectRenderer(Transform root)
        {
            // A snapshot; renderers added to the hierarchy later need another call.
            _smrArray = root.GetComponentsInChildren<SkinnedMeshRenderer>();
        }

        /// <summary>
        /// 利用收集的渲染器计算边界
        /// </summary>
        /// <param name="bounds"></param>
        public void CalcBounds(DynamicModelBounds bounds)
        {
            if (_smrArray != null)
            {
                Transform tran = RendererUtility.GetTranFromPool();

                for (int i = 0; i < _smrArray.Length; ++i)
                {
                    //如果是蒙皮动画，转化为静态mesh来计算模型包围盒的
                    _smrArray[i].BakeMesh(RendererUtility.BakeMesh);
                    tran.position = _smrArray[i].transform.position;
                    tran.rotation = _smrArray[i].transform.rotation;
                    // The pooled transform copies only position and rotation, with unit scale.
                    tran.localScale = Vector3.one;

                    RendererUtility.CalcBoundRange(RendererUtility.BakeMesh, tran, bounds);
                }

                // The pooled transform is handed back once all renderers are measured, also when
                // the array is empty.
                RendererUtility.ReturnTranToPool(tran);
            }
        }
    }
}
