/*
 * Tracks one legacy Animation clip under a model root and, while it plays, grows the shared
 * DynamicModelBounds every frame from mesh and skinned-mesh collectors. Init finds the first
 * Animation in the hierarchy. It keeps it only if its default clip is playing and has a matching
 * AnimationState, and it collects renderers once. Update then adds up normalized play time across
 * loop wraps and stops after one full pass. PauseCalcBounds and UnPauseCalcBounds suspend this
 * work and restart the count from the current time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BasicOperation
{
    /// <summary>
    /// 播放动画的动态模型
    /// </summary>
    class AnimationDynamicModel : IDynamicModel
    {
        /// <summary>
        /// Gate for Update: true from Init until one full pass is counted, and cleared earlier by
        /// PauseCalcBounds.
        /// </summary>
        private bool _isPlayAnimation = false;
        /// <summary>
        /// 归一化的动画时间
        /// </summary>
        private float _animationNormalizedTime = 0f;
        /// <summary>
        /// 总的播放时间
        /// </summary>
        private float _animationTotalNormalizedTime = 0f;

        private Animation _animation;
        /// <summary>
        /// State of the default clip, set by CalcAnimationPlayProgress; if no state matches, Init
        /// drops the Animation.
        /// </summary>
        private AnimationState _animationState;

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
                // True only when Init kept a playing Animation; only Init clears the field, so
                // finishing or pausing does not change this.
                return _animation != null;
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


        /// <summary>
        /// 更新边边界信息
        /// </summary>
        /// <param name="bounds"></param>
        public void Init(DynamicModelBounds bounds)
        {
            // Without a root there is nothing to search, so a fresh model stays inactive with
            // IsDynamicModel false.
            if (bounds == null || bounds.root == null)
            {
                LogHelper.Log("DynamicModelBounds is null.", LogHelper.LogType.Error);
                return;
            }

            _bounds = bounds;

            //找到父对象下的第一个Animation组件
            _animation = _bounds.root.GetComponentInChildren<Animation>();

            //如果父对象下的第一个动画组件能获取到正在播放的动画，则存储该动画
            if (_animation != null && _animation.clip != null && _animation.isPlaying)
            {
                CalcAnimationPlayProgress();
                //但是可能因为疏忽，动画界面没有赋值剪辑，所以会导致判断失败
                //这时候必须要剔除动画判定
                if (_animationState == null)
                {
                    _animation = null;
                }
            }
            else
            {
                _animation = null;
            }

            // Collectors are created only for a kept animation, so for a static model CalcBounds
            // loops over an empty list.
            _isPlayAnimation = (_animation != null);
            if (_isPlayAnimation)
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
            if (!_isPlayAnimation)
                return false;

            //动画已经播放完了就停止更新
            //没有找到父对象下的第一个Animation组件也可以直接停止查找
            if (_animation != null && _animationState != null)
            {
                // Bounds are grown before the time check, so the frame that completes the pass
                // still adds its pose.
                CalcBounds();

                //累计总的播放时间，处理循环播放的动画记数问题
                if (_animationState.normalizedTime >= _animationNormalizedTime)
                {
                    // Time moved forward: a last value of 0.3 and a new value of 0.5 add 0.2.
                    _animationTotalNormalizedTime += (_animationState.normalizedTime - _animationNormalizedTime);
                }
                else
                {
                    // A drop in time is read as a loop wrap: going from 0.8 to 0.1 adds 0.2 to
                    // reach the end plus 0.1 from the start, 0.3 in all.
                    _animationTotalNormalizedTime += (1f - _animationNormalizedTime);
                    _animationTotalNormalizedTime += _animationState.normalizedTime;
                }
                _animationNormalizedTime = _animationState.normalizedTime;

                //如果总的播放时间
                if (_animationTotalNormalizedTime >= 1)
                {
                    // After one full normalized pass tracking stops for good; _isCalcBoundsOver
                    // turns later pause and unpause calls into no-ops.
                    _isPlayAnimation = false;
                    _isCalcBoundsOver = true;
                }
            }
            // Returns true for every frame that gets here, including the last one counted, and
            // false once stopped or paused.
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
            // Does nothing once the pass is complete or there is no animation, so a finished model
            // cannot be restarted here.
            if (_isCalcBoundsOver || _animation == null)
                return;

            _isPlayAnimation = false;
        }

        /// <summary>
        /// 取消边边界生产的暂停
        /// </summary>
        public void UnPauseCalcBounds()
        {
            if (_isCalcBoundsOver || _animation == null)
                return;

            _isPlayAnimation = true;

            // Re-reads the current time and zeroes the total, so a full pass is counted again from
            // the resume point.
            CalcAnimationPlayProgress();
        }

        /// <summary>
        /// 计算动画的播放进度
        /// </summary>
        private void CalcAnimationPlayProgress()
        {
            if (_animation != null)
            {
                var enumerator = _animation.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var state = enumerator.Current as AnimationState;
                    // Only the state whose clip is the component's default clip is used; if none
                    // matches, the state and time fields keep their old values.
                    if (state != null && state.clip == _animation.clip)
                    {
                        _animationState = state;
                        _animationNormalizedTime = state.normalizedTime;
                        _animationTotalNormalizedTime = 0;
                        break;
                    }
                }
            }
        }
    }
}
