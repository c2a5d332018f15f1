/*
 * Estimates how long the particle systems under a root can stay visible and grows the shared
 * bounds from their renderers on every Update for that long. Init derives one duration from the
 * start-lifetime settings of the systems. It marks the model dynamic when any
 * ParticleSystemRenderer exists and collects renderers once. Update adds each frame's delta time
 * and stops once the duration is passed. Pause and unpause do nothing, so the timer keeps running.
 */
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 1.粒子方向可能改变导致包围盒不正确。
    /// 
    /// 2、不同的粒子发射器，由于直接跳过了初始化的过程，导致时间计算不正常。
    /// 解决方法： 临时禁用启用自定义作死，战术暂停一下，修改其引发刷新机制。
    /// 3、动画反向播放时，粉子方向不正确。
    /// 4、由于粒子方向的问题，导致包围盒整体补丁正确导致选中后，粒子方向有问题。
    /// 解决方法： 动画反向播放时，强制反向播放粉子，使方向正确。
    /// </summary>
    class ParticleDynamicModel : IDynamicModel
    {
        /// <summary>
        /// 已经播放的粒子时间
        /// </summary>
        private float _particleTime = 0f;
        /// <summary>
        /// 粒子的总播放时间
        /// </summary>
        private float _particleTotalTime = 0f;
        private IRendererCollector collector;
        /// <summary>
        /// Set true at the end of every Init that gets past the null check, even when no particle
        /// systems were found.
        /// </summary>
        private bool _isPlayParticle;
        private DynamicModelBounds _bounds;
        public bool IsDynamicModel { get; private set; }

        public void Init(DynamicModelBounds bounds)
        {
            if (bounds == null || bounds.root == null)
            {
                LogHelper.Log("DynamicModelBounds is null.", LogHelper.LogType.Error);
                return;
            }

            _bounds = bounds;

            //检索其下的子物体，检索计算播放时间。
            //注意: 如果是在DLL外层计算，需要先把ParticleDynamicModel对象放到激活状体。
            //      在DLL内层计算，有一个ParticleMgr.Init()的过程就不需要特别注意了。
            ParticleSystem[] particleArr = _bounds.root.GetComponentsInChildren<ParticleSystem>();
            // The 1-second floor and the 0.8-second padding are applied inside this loop, so each
            // system adds its own 0.8: lifetimes 2 and 1 give 2.8 after the first system, then 3.6
            // after the second; with no systems the total stays 0.
            for (int i=0; i< particleArr.Length; ++i)
            {
                //修改一个属性值，强制其初始化。
                //有的可以初始化，有的却不能初始化
                var m = particleArr[i].customData;
                var isEnabled = m.enabled;
                // Flips customData's enabled flag and then sets it back, so its final value is
                // unchanged.
                m.enabled = !isEnabled;
                m.enabled = isEnabled;

                //计算，初始设置里的生命时间。
                var curve = particleArr[i].main.startLifetime;
                // Takes the largest possible start lifetime: the constant, the upper constant, or
                // the largest key value of the curve or of the upper curve.
                if (curve.mode == ParticleSystemCurveMode.Constant)
                    _particleTotalTime = Mathf.Max(_particleTotalTime, curve.constant);
                else if (curve.mode == ParticleSystemCurveMode.TwoConstants)
                    _particleTotalTime = Mathf.Max(_particleTotalTime, curve.constantMax);
                else if (curve.mode == ParticleSystemCurveMode.Curve)
                {
                    for (int k = 0; k < curve.curve.keys.Length; ++k)
                    {
                        _particleTotalTime = Mathf.Max(_particleTotalTime, curve.curve.keys[k].value);
                    }
                }
                else if (curve.mode == ParticleSystemCurveMode.TwoCurves)
                {
                    for (int k = 0; k < curve.curveMax.keys.Length; ++k)
                    {
                        _particleTotalTime = Mathf.Max(_particleTotalTime, curve.curveMax.keys[k].value);
                    }
                }

                //最少也要一秒钟
                _particleTotalTime = Mathf.Max(_particleTotalTime, 1f);

                //由于提前展示包围盒，会导致没有播放粉子的时候也会提供边界，就不能在鼠标按下去的时候暂停了。
                //这里增加一个置信时间，表达粒子可能的最远时间。
                //粒子播放结束不会着急关闭并不能被选中！
                _particleTotalTime += 0.8f;
            }

            //设置渲染器是否存在
            IsDynamicModel = _bounds.root.GetComponentsInChildren<ParticleSystemRenderer>().Length > 0;

            //添加渲染器收集期
            collector = new ParticleRendererCollector();
            //收集渲染器
            collector.CollectRenderer(_bounds.root);
            _isPlayParticle = true;
        }

        public bool Update()
        {
            //动画已经播放完毕就不在更新
            if (!_isPlayParticle)
                return false;

            CalcBounds();

            //累加计算播放时间
            _particleTime += Time.deltaTime;
            // With a total of 0 (no systems), tracking ends on the first frame with a nonzero
            // delta time; that frame still returns true.
            if (_particleTime > _particleTotalTime)
            {
                _isPlayParticle = false;
            }
            return true;
        }

        /// <summary>
        /// 计算边界
        /// </summary>
        public void CalcBounds()
        {
            if (collector != null)
            {
                collector.CalcBounds(_bounds);
            }
        }

        /// <summary>
        /// Has no effect on the timer or on the bounds for this model.
        /// </summary>
        public void PauseCalcBounds()
        {
        }

        public void UnPauseCalcBounds()
        {
        }
    }
}
