/*
 * Drives an opening effect by counting an angle down from a maximum to zero over the action's
 * total play time, publishing it through ActionModuleEvent. Start picks the maximum from the
 * strength and anchor, derives the per-second speed, and fires the start event with an
 * OpenTextParam. Update fires the update event each frame with the current angle and finishes at
 * zero. Revert and Complete both fire the stop event with the same OpenTextParam and then drop it.
 * Listeners therefore receive one object across start, updates and stop.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    /// <summary>
    /// 渐开效果
    /// </summary>
    public class ActionOpenText : ActionBase
    {
        /// <summary>
        /// Degrees per second. Start sets it so that the countdown lasts GetTotalPlayTime.
        /// </summary>
        private float _speed = 250.0f;
        private float _currentAngle = 0.0f;

        private float _maxAngle = 45.0f;

        private BlendAnchor _blendAnchor;

        private OpenTextParam _param;

        public class Param : ParamBase
        {
            public BlendAnchor blendAnchor;
            public ActionStrength actionStrength;
        }

        /// <summary>
        /// Passed to listeners of the start, update and stop events. Only Target, CurrentAngle and
        /// BlendAnchor are set here.
        /// </summary>
        public class OpenTextParam
        {
            public Transform Target { get; set; }
            public object TextInfo { get; set; }
            public object TextBlendWhole { get; set; }
            public float CurrentAngle { get; set; }

            public BlendAnchor BlendAnchor { get; set; }
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            var param = Parameter as Param;
            // When Vertex effects are ignored, no event fires and the action finishes at once.
            if (CheckIsContainIgnoreType(ActionEffectType.Vertex))
            {
                ActionCompeleted();
            }
            else
            {
                switch (param.actionStrength)
                {
                    case ActionStrength.Low:
                        _maxAngle = 120.0f;
                        break;
                    case ActionStrength.Middle:
                    // Any strength not listed uses the Middle value.
                    default:
                        _maxAngle = 240.0f;
                        break;
                    case ActionStrength.High:
                        _maxAngle = 360.0f;
                        break;
                }
                // Center anchors scale the maximum up and other anchors halve it. High with Center
                // gives 432; Low with any other anchor gives 60.
                if (param.blendAnchor == BlendAnchor.Center)
                {
                    _maxAngle *= 1.2f;
                }
                else
                {
                    _maxAngle *= 0.5f;
                }
                float totalTime = GetTotalPlayTime();
                // For example, a maximum of 240 over a 2-second play time counts down 120 degrees
                // per second.
                _speed = _maxAngle / totalTime;
                _blendAnchor = param.blendAnchor;
                _currentAngle = _maxAngle;
                _param = new OpenTextParam()
                {
                    Target = target,
                    CurrentAngle = _currentAngle,
                    BlendAnchor = _blendAnchor,
                };
                ActionModuleEvent.OnOpenTextStartEvent.Invoke(_param);
            }
        }

        internal override void Revert()
        {
            OnStop();
            base.Revert();
        }

        internal override void Complete()
        {
            OnStop();
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                // Clamps the angle to the range from 0 to the maximum. Reaching zero publishes 0
                // once and finishes the action.
                if (_currentAngle > _maxAngle)
                {
                    _currentAngle = _maxAngle;
                }
                else if (_currentAngle <= 0f)
                {
                    _currentAngle = 0f;
                    ActionCompeleted();
                }
                // The event sees the angle before this frame's decrement, so the first update
                // publishes the full maximum.
                _param.CurrentAngle = _currentAngle;
                ActionModuleEvent.OnOpenTextUpdateEvent.Invoke(_param);
                _currentAngle -= Time.deltaTime * _speed;
                if (!IsRunning)
                {
                    ActionCompeleted();
                }
            }
        }

        /// <summary>
        /// 获取使用该动效类型的一系列动效效果。
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Vertex);
            return list;
        }

        /// <summary>
        /// 停止渐开
        /// </summary>
        private void OnStop()
        {
            // Listeners get the same object that start and update used, and the field is then
            // cleared.
            ActionModuleEvent.OnOpenTextStopEvent.Invoke(_param);
            _param = null;
        }
    }
}
