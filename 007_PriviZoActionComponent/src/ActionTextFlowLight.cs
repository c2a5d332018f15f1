/*
 * Drives a text flow-light effect whose drawing is done by handlers of the flow-light events on
 * ActionModuleEvent. Prepare turns the action's parameters into a FlowLightParam with a width, a
 * numeric direction and timings taken from the play time. Start adds a TimerEffect whose
 * completion calls Complete, and raises the start event. Update adds frame time to Runtime and
 * raises the update event each frame. Revert and Complete release the timer and raise the stop
 * event at most once per run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 文字流光特效
    /// </summary>
    public class ActionTextFlowLight : ActionBase
    {
        /// <summary>
        /// 参数类
        /// </summary>
        public new class Param : ParamBase
        {
            /// <summary>
            /// 闪动颜色
            /// </summary>
            public Color flash;
            /// <summary>
            /// 流动方向
            /// </summary>
            public ActionRotateAxis rotateAxis;
            /// <summary>
            /// 强度
            /// </summary>
            public ActionStrength strength;
            /// <summary>
            /// 流动时间比
            /// </summary>
            public float loopTime;
            /// <summary>
            /// 流动间隔比
            /// </summary>
            public float intervalTime;
        }

        /// <summary>
        /// 文字流光的参数
        /// </summary>
        public class FlowLightParam
        {
            /// <summary>
            /// 操作的对象
            /// </summary>
            public Transform Target { get; set; }

            /// <summary>
            /// 操作的文本信息
            /// </summary>
            public object TextInfo { get; set; }

            /// <summary>
            /// 文字流光亮度
            /// </summary>
            public float Width { get; set; }

            /// <summary>
            /// 运行时长
            /// </summary>
            public float Runtime { get; set; }
            /// <summary>
            /// 流光材质
            /// </summary>
            public List<Material> FlowLightMaterials { get; set; }
            /// <summary>
            /// 流光方向(1下2上3右4左5后6前)
            /// </summary>
            public int Direction { get; set; }
            /// <summary>
            /// Action的参数
            /// </summary>
            public Param Param { get; set; }
            /// <summary>
            /// Mask父级
            /// </summary>
            public List<GameObject> FlowRoots { get; set; }

            /// <summary>
            /// 文字父级
            /// </summary>
            public List<GameObject> TextRoots { get; set; }
        }

        /// <summary>
        /// 文字流光的参数
        /// </summary>
        private FlowLightParam _param;

        /// <summary>
        /// 计时器
        /// </summary>
        TimerEffect effect = null;

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);

            _param = new FlowLightParam();
            _param.Target = target;
            // Handlers reach the action's own Param through this reference, including the timings
            // Prepare overwrites below.
            _param.Param = Parameter as Param;

            // Strength picks the width: Low 0.2, High 0.6, and Middle or any other value 0.4.
            switch (_param.Param.strength)
            {
                case ActionStrength.Low:
                    _param.Width = 0.2f;
                    break;
                case ActionStrength.Middle:
                default:
                    _param.Width = 0.4f;
                    break;
                case ActionStrength.High:
                    _param.Width = 0.6f;
                    break;
            }
            // Directions are coded 1 to 6 as listed on FlowLightParam.Direction; any other axis
            // leaves the value at 0.
            switch (_param.Param.rotateAxis)
            {
                case ActionRotateAxis.Down:
                    _param.Direction = 1;
                    break;
                case ActionRotateAxis.Right:
                    _param.Direction = 3;
                    break;
                case ActionRotateAxis.Back:
                    _param.Direction = 5;
                    break;
                case ActionRotateAxis.Up:
                    _param.Direction = 2;
                    break;
                case ActionRotateAxis.Left:
                    _param.Direction = 4;
                    break;
                case ActionRotateAxis.Forward:
                    _param.Direction = 6;
                    break;
                default:
                    break;
            }

            // The play time is split into a quarter for flowing and three quarters for the pause,
            // written back into the action's Param. For example, 4 s gives loopTime 1 s and
            // intervalTime 3 s.
            var totalTime = GetTotalPlayTime();
            _param.Param.loopTime = totalTime / 4;
            _param.Param.intervalTime = totalTime / 4 * 3;
        }

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);

            //由于需要在批量操作的情况下支持时间一致 故重构流光操作的底层计时逻辑
            //在该Action内部开启了一个计时器，并监听计时完成事件

            effect = target.gameObject.AddComponent<TimerEffect>();
            // The timer calls Complete when it runs out, so the action ends on the timer rather
            // than in Update.
            effect.OnTimerComplete += Complete;

            ActionModuleEvent.OnFlowLightStartEvent.Invoke(_param);
            
            // The timer covers two flow-and-pause cycles, which is twice the play time: 2 × (1 +
            // 3) = 8 s for a 4 s play time. It reads the timings Prepare stored in _param.
            effect.StartTimer(2 * (_param.Param.loopTime + _param.Param.intervalTime));
            
        }

        /// <summary>
        /// 动作回退
        /// </summary>
        internal override void Revert()
        {
            if (Target != null)
            {
                //释放计时器
                if (effect != null)
                {
                    effect.Revert();
                    // The handler is removed so the timer, which is destroyed next, can no longer
                    // call Complete after a revert.
                    effect.OnTimerComplete -= Complete;
                    Object.DestroyImmediate(effect);
                    effect = null;
                }
            }

            // _param is set to null right after the stop event, so a later Revert or Complete
            // raises no second stop event.
            if (_param != null)
            {
                ActionModuleEvent.OnFlowLightStopEvent.Invoke(_param);
                _param = null;
            }
            base.Revert();
        }

        /// <summary>
        /// 动作完成
        /// </summary>
        internal override void Complete()
        {
            if (Target != null)
            {
                //释放计时器
                if (effect != null)
                {
                    // Unsubscribing before effect.Complete means any OnTimerComplete raised from
                    // that call does not re-enter this method.
                    effect.OnTimerComplete -= Complete;
                    effect.Complete();
                    Object.DestroyImmediate(effect);
                    effect = null;
                }
            }


            if (_param != null)
            {
                ActionModuleEvent.OnFlowLightStopEvent.Invoke(_param);
                _param = null;
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                // Runtime counts up from zero in the FlowLightParam made by Prepare, and stops
                // advancing once Revert or Complete clears _param.
                if (_param != null)
                {
                    _param.Runtime = _param.Runtime + Time.deltaTime;
                    ActionModuleEvent.OnFlowLightUpdateEvent.Invoke(_param);
                }
            }
        }
    }
}
