/*
 * Caches the ParticleSystemRenderers under a root and grows the shared bounds from their current
 * world-space bounds boxes. For each renderer with a non-empty box and live particles, it shrinks
 * the box by a factor based on the renderer's rotation. It then turns the box's eight corners into
 * the root's local space and widens the min and max points to include them. The first corner ever
 * written seeds both points through isSetData.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 收集粒子渲染器
    /// </summary>
    class ParticleRendererCollector : IRendererCollector
    {
        private ParticleSystemRenderer[] _psrArray = null;

        /// <summary>
        /// 记录粒子渲染器
        /// 
        /// 这里，因为更高的性能，需要约束调用者。
        /// 因为在播放动画的时候，可能在父节点层级上动态的添加移除了新节点，那么你记录渲染器的时候，
        /// 就必须要刷新。
        /// </summary>
        /// <param name="root"></param>
        public void CollectRenderer(Transform root)
        {
            // A snapshot; renderers added to the hierarchy later are missed until this is called
            // again.
            _psrArray = root.GetComponentsInChildren<ParticleSystemRenderer>();
        }

        /// <summary>
        /// 利用收集的渲染器计算边界
        /// </summary>
        /// <param name="dynamicBounds"></param>
        public void CalcBounds(DynamicModelBounds dynamicBounds)
        {
            // Nothing happens without bounds or before CollectRenderer has run.
            if (dynamicBounds != null && _psrArray != null)
            {
                //预先分配内存
                Vector3[] points = new Vector3[8];

                for (int i = 0; i < _psrArray.Length; ++i)
                {
                    Bounds bounds = _psrArray[i].bounds;
                    // A zero-size box would only contribute its center point, so it is skipped.
                    if (bounds.size == Vector3.zero)
                        continue;

                    //判断一下该子粒子发射器，是否有绘制的内容
                    ParticleSystem ps = _psrArray[i].GetComponent<ParticleSystem>();
                    // A system with no live particles adds nothing, even if its renderer still
                    // reports a box.
                    if (ps.particleCount == 0)
                        continue;

                    //由于不是第一个开始播放，绘制不正确。
                    //1.有时候一定角度，计算出来的size后，可能没有实际的作用。
                    //2.伸缩量，可应用时因为角度不同、effect不同，size不会按照固定的系数缩放，导致永远的蓝色区域相交。
                    //3。一个init单，会导致 bounds.size==Vector3.Zeor;可能有的初始化。

                    Quaternion rotation = _psrArray[i].transform.rotation;
                    float euler = Mathf.Abs(rotation.eulerAngles.x) + Mathf.Abs(rotation.eulerAngles.y) + Mathf.Abs(rotation.eulerAngles.z);
                    // The sum of absolute Euler angles maps to a shrink factor between 0.75 and 1:
                    // a sum of 0 gives 1, 27 gives 0.9, and anything from 67.5 up is clamped to
                    // 0.75.
                    float fScaleValue = Mathf.Clamp(1f - euler / 270f, 0.75f, 1f);

                    // Half of the scaled size of the world-space, axis-aligned renderer box, so
                    // the corners sit at center plus or minus these extents.
                    Vector3 tempExtents = bounds.size * 0.5f * fScaleValue;

                    //前面四个点，按逆时针旋转
                    points[0] = bounds.center + new Vector3(-tempExtents.x, -tempExtents.y, -tempExtents.z);
                    points[1] = bounds.center + new Vector3(-tempExtents.x, -tempExtents.y, tempExtents.z);
                    points[2] = bounds.center + new Vector3(tempExtents.x, -tempExtents.y, tempExtents.z);
                    points[3] = bounds.center + new Vector3(tempExtents.x, -tempExtents.y, -tempExtents.z);
                    //后面四个点，按逆时针旋转
                    points[4] = bounds.center + new Vector3(-tempExtents.x, tempExtents.y, -tempExtents.z);
                    points[5] = bounds.center + new Vector3(-tempExtents.x, tempExtents.y, tempExtents.z);
                    points[6] = bounds.center + new Vector3(tempExtents.x, tempExtents.y, tempExtents.z);
                    points[7] = bounds.center + new Vector3(tempExtents.x, tempExtents.y, -tempExtents.z);

                    Transform rendererTran = _psrArray[i].transform;
                    for (int k = 0; k < points.Length; ++k)
                    {
                        // Corners are moved into root local space, the same space as minLocalPoint
                        // and maxLocalPoint.
                        points[k] = dynamicBounds.root.InverseTransformPoint(points[k]);

                        //因为播放次序引起的渲染加载先后，所以会导致 .size == .zero 的渲染器存在，其包围盒是无效的。
                        if (dynamicBounds.isSetData)
                        {
                            //直接使用计算包围盒，会导致数值不正常！
                            dynamicBounds.minLocalPoint.x = Mathf.Min(dynamicBounds.minLocalPoint.x, points[k].x);
                            dynamicBounds.minLocalPoint.y = Mathf.Min(dynamicBounds.minLocalPoint.y, points[k].y);
                            dynamicBounds.minLocalPoint.z = Mathf.Min(dynamicBounds.minLocalPoint.z, points[k].z);

                            dynamicBounds.maxLocalPoint.x = Mathf.Max(dynamicBounds.maxLocalPoint.x, points[k].x);
                            dynamicBounds.maxLocalPoint.y = Mathf.Max(dynamicBounds.maxLocalPoint.y, points[k].y);
                            dynamicBounds.maxLocalPoint.z = Mathf.Max(dynamicBounds.maxLocalPoint.z, points[k].z);
                        }
                        else
                        {
                            // The first corner of the first contributing renderer seeds both
                            // points; otherwise min and max would start from zero vectors and
                            // always include the root origin.
                            dynamicBounds.isSetData = true;
                            dynamicBounds.minLocalPoint = points[k];
                            dynamicBounds.maxLocalPoint = points[k];
                        }
                    }
                }//for(...)
            } //if(root!=null)
        }
    }
}
