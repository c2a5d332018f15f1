/*
 * Does the same tracking as for legacy Animation, but for the first Animator under the root,
 * reading the current state of layer 0. Init keeps the Animator only if it has a runtime
 * controller, without checking whether it is playing. It records the start time and collects
 * renderers once. Each Update grows the shared bounds, adds the change in normalized time to a
 * running total and stops after one full pass. Pause and unpause suspend this and restart the
 * count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BasicOperation
{
    /// <summary>
    /// 播放动画的动态模型
    /// </summary>
    class AnimatorDynamicModel : IDynamicModel
    {
        /// <summary>
        /// Gate for Update; cleared when a full pass is counted or by PauseCalcBounds.
        /// </summary>
        private bool _isPlayAnimator = false;
        /// <summary>
        /// 归一化的动画时间
        /// </summary>
        private float _animatorNormalizedTime = 0f;
        /// <summary>
        /// 总的播放时间
        /// </summary>
        private float _animatorTotalNormalizedTime = 0f;
        private Animator _animator;
        /// <summary>
        /// 动画计算边边界的包围盒总时长是否已经完整
        /// </summary>
        private bool _isCalcBoundsOver = false;

        /// <summary>
        /// 这一个动态模型，判定是动画动态模型
        /// </summary>
        public bool IsDynamicModel
        {
            get
            {
                // True only when Init kept an Animator that has a controller; later play or pause
                // does not change it.
                return _animator != null;
            }
        }

        /// <summary>
        /// 边边界包围盒
        /// </summary>
        private DynamicModelBounds _bounds;

        /// <summary>
        /// 收集渲染器的接口集合
        /// </summary>
        private List<IRendererCollector> collectors = new List<IRendererCollector>();

        public void Init(DynamicModelBounds bounds)
        {
            if (bounds == null || bounds.root == null)
            {
                LogHelper.Log("DynamicModelBounds is null.", LogHelper.LogType.Error);
                return;
            }
            
            _bounds = bounds;

            //找到父对象下的第一个Animator组件
            _animator = _bounds.root.GetComponentInChildren<Animator>();

            //如果该对象下的Animator没有找到动画控制器了，会导致需调用Play方法报错
            //所以，必须判断一下
            if (_animator != null && _animator.runtimeAnimatorController != null)
            {
                // Only layer 0 is read, here and in Update, so other layers do not affect the
                // timing.
                AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
                _animatorNormalizedTime = state.normalizedTime;
            }
            else
            {
                _animator = null;
            }

            _isPlayAnimator = (_animator != null);
            if (_isPlayAnimator)
            {
                //添加渲染器收集期
                collectors.Add(new MeshFilterCollector());
                collectors.Add(new SkinnedMeshRendererCollector());
                //收集渲染器
                collectors.ForEach(x => x.CollectRenderer(bounds.root));
            }
        }


        /// <summary>
        /// 动画方法
        /// </summary>
        public bool Update()
        {
            //如果动画已经播放完毕就不再更新
            if (!_isPlayAnimator)
                return false;

            // Bounds grow before the time check, so the finishing frame still contributes its
            // pose.
            CalcBounds();

            //累计总的播放时间，处理循环播放的动画记数问题
            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
            if (state.normalizedTime >= _animatorNormalizedTime)
            {
                // Time moved forward: 0.4 followed by 0.7 adds 0.3.
                _animatorTotalNormalizedTime += (state.normalizedTime - _animatorNormalizedTime);
            }
            else
            {
                // A drop is counted as a wrap: 0.9 followed by 0.2 adds 0.1 to the end plus 0.2,
                // 0.3 in all.
                _animatorTotalNormalizedTime += (1f - _animatorNormalizedTime);
                _animatorTotalNormalizedTime += state.normalizedTime;
            }
            _animatorNormalizedTime = state.normalizedTime;

            //如果总的播放时间
            if (_animatorTotalNormalizedTime >= 1)
            {
                // One full pass ends tracking; _isCalcBoundsOver then blocks pause and unpause.
                _isPlayAnimator = false;
                _isCalcBoundsOver = true;
            }

            return true;
        }

        /// <summary>
        /// 计算边边界
        /// </summary>
        public void CalcBounds()
        {
            if (_bounds == null)
                return;

            collectors.ForEach(x => x.CalcBounds(_bounds));
        }

        /// <summary>
        /// 暂停边边界生产
        /// 仅针对在点击了一个按钮后，有后续的表现。
        /// </summary>
        public void PauseCalcBounds()
        {
            if (_isCalcBoundsOver || _animator == null)
                return;

            _isPlayAnimator = false;
        }
        
        /// <summary>
        /// 取消边边界生产的暂停
        /// 仅针对在点击了一个按钮后，有后续的表现。
        /// </summary>
        public void UnPauseCalcBounds()
        {
            // No effect after completion or without an Animator.
            if (_isCalcBoundsOver || _animator == null)
                return;

            _isPlayAnimator = true;

            AnimatorStateInfo state = _animator.GetCurrentAnimatorStateInfo(0);
            _animatorNormalizedTime = state.normalizedTime;
            // Resets the total so a full pass is measured again from the time read on resume.
            _animatorTotalNormalizedTime = 0f;
        }
    }
}
