/*
 * Scales this object as a whole and turns each change in X or Y scale, measured against the
 * previous scale, into a call on the ThreeDSlicerContent container. Growth goes to the right or up
 * methods and shrinking goes to the left or down methods, with a direction sign that matches the
 * change. The container's rotation and position are then copied from this object. The last scale
 * is cached in Start and after every SetScale, so each call passes only the step since the
 * previous call.
 */
using UnityEngine;

namespace EffectBackGround.EffectStyle.StaticBackShow9
{
    /// <summary>
    /// 3D bs样式左右收缩控制器
    /// </summary>
    public class ThreeDSlicerControl : MonoBehaviour
    {
        /// <summary>
        /// 加载的容器
        /// </summary>
        public ThreeDSlicerContent _container;

        /// <summary>
        /// x轴方向缩放控制点
        /// </summary>
        public float XOffset = 0;
        public float lstXOffset = 0;

        /// <summary>
        /// y轴方法缩放控制点
        /// </summary>
        public float YOffset = 0;
        public float lstYOffset = 0;

        /// <summary>
        /// 当前缩放比
        /// </summary>
        private Vector3 _lstScale = Vector3.one;

        /// <summary>
        /// Unity生命周期方法
        /// </summary>
        private void Start()
        {
            // Seeds the cache, so the first single-argument SetScale measures from the scale set
            // in the scene; before Start runs, the cache is Vector3.one.
            _lstScale = transform.localScale;
        }

        /// <summary>
        /// 初始化缩放，只执行一次。
        /// </summary>
        /// <param name="curScale"></param>
        public void InitScale(Vector3 curScale)
        {
            // Measures against the transform's live scale, not the cache; passing the current
            // scale unchanged makes no container calls and only syncs pose and cache.
            SetScale(curScale, transform.localScale);
        }

        /// <summary>
        /// 设置缩放大小
        /// </summary>
        public void SetScale(Vector3 curScale)
        {
            SetScale(curScale, _lstScale);
        }

        /// <summary>
        /// 设置缩放
        /// </summary>
        /// <param name="curScale"></param>
        public void SetScale(Vector3 curScale, Vector3 lstScale)
        {
            // The deltas below come from the arguments, not the transform, so scaling first
            // doesn't change them.
            transform.localScale = curScale;    // 直接将整体进行伸缩

            // x轴伸缩 
            if (curScale.x != lstScale.x)
            {
                // Example: last (1,1,1), current (1.5,0.8,1) gives ScaleByHoriRightDir(0.5, 1) and
                // ScaleByVerDownDir(-0.2, -1), so on a shrink both the delta and dir are negative.
                float xDelta = curScale.x - lstScale.x;
                float dir = xDelta > 0 ? 1 : -1;
                if (xDelta > 0)
                {
                    _container.ScaleByHoriRightDir(xDelta, dir);
                }
                else
                {
                    _container.ScaleByHoriLeftDir(xDelta, dir);
                }
            }

            // y轴伸缩 
            if (curScale.y != lstScale.y)
            {
                float yDelta = curScale.y - lstScale.y;
                float dir = yDelta > 0 ? 1 : -1;
                if (yDelta > 0)
                {
                    _container.ScaleByVerUpDir(yDelta, dir);
                }
                else
                {
                    _container.ScaleByVerDownDir(yDelta, dir);
                }
            }

            // 父子容器位置和缩放要相同
            _container.transform.rotation = transform.rotation;
            // Only rotation and position are copied; the container's own scale is left to the
            // per-direction calls.
            _container.transform.position = transform.position;

            // Needed for incremental deltas; without it, each call would measure from the first
            // scale again.
            _lstScale = curScale;
        }
    }
}
