/*
 * Swings a target's text back and forth by angle for a set number of passes, either as a whole or
 * letter by letter. Start turns the Param settings into a peak angle, a count of half swings and a
 * speed, packs them into a SwintTextParam and raises the start event. Each Update then either
 * steps the angle and raises the whole-text event, or advances a timer and raises the one-by-one
 * event. The event handlers hold the text objects, and both Revert and Complete raise the stop
 * event and drop the packet.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace PriviZo.ActionComponent
{
    public class ActionSwingText : ActionBase
    {
        public class Param : ParamBase
        {
            public BlendDirection blendDirection;
            public ActionStrength actionStrength;
            public int times;
            public bool oneByOne;
            public float delayPercent;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);

            Param param = Parameter as Param;
            // When vertex effects are ignored, the action completes at once, before any start
            // event.
            if (CheckIsContainIgnoreType(ActionEffectType.Vertex))
            {
                ActionCompeleted();
                return;
            }

            // Peak angle in degrees: Low gives 30, High gives 120, and Middle or any other value
            // gives 60.
            switch (param.actionStrength)
            {
                case ActionStrength.Low:
                    _maxAngle = 30f;
                    break;
                case ActionStrength.Middle:
                default:
                    _maxAngle = 60f;
                    break;
                case ActionStrength.High:
                    _maxAngle = 120f;
                    break;
            }
            // Back and Forward swings double the peak, e.g. High becomes 240.
            if (param.blendDirection == BlendDirection.Back ||
                param.blendDirection == BlendDirection.Forward)
            {
                _maxAngle *= 2f;
            }

            float preTime = GetTotalPlayTime();
            if (param.times <= 0)
            {
                // With no count given, the current speed decides how many half swings fit in the
                // play time: preTime 2, speed 250 and peak 60 give (int)(500/60) = 8, doubled to
                // 16.
                _direction = (int)((preTime * _speed) / _maxAngle) * 2;

            }
            else
            {
                _direction = param.times * 2;
                // With a count given, speed is derived instead: times 3, peak 60 and preTime 2
                // give 6 half swings at 180 degrees per second.
                _speed = (_maxAngle * _direction) / preTime;
            }

            _blendDirection = param.blendDirection;
            _currentAngle = 0;

            _isOneByOne = param.oneByOne;
            // The packet shares _blendDatas by reference, so handlers that add or remove entries
            // change what UpdateOneByOneAnimation sees.
            _param = new SwintTextParam
            {
                Target = target,
                TempDelay = preTime * param.delayPercent,
                IsOneByOne = param.oneByOne,
                Direction = param.blendDirection,
                BlendDatas = _blendDatas,
                DirectionValue = _direction,
                MaxAngel = _maxAngle,
                Speed = _speed,
                TotalTime = preTime
            };
            ActionModuleEvent.OnSwingTextStartEvent.Invoke(_param);
        }


        /// <summary>
        /// OnStop runs before the base call so the stop event still carries the packet.
        /// </summary>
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

        /// <summary>
        /// Does nothing unless running; one-by-one mode is driven by elapsed time, whole mode by
        /// angle.
        /// </summary>
        internal override void Update()
        {
            if (!IsRunning)
            {
                return;
            }
            base.Update();

            if (_isOneByOne)
            {
                UpdateOneByOneAnimation();
                return;
            }
            else
            {
                UpdateWholeAnimation();
            }
        }

        /// <summary>
        /// Declares the Vertex effect, the type that Start checks against the ignore list.
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Vertex);
            return list;
        }

        /// <summary>
        /// _direction counts the remaining half swings: even values raise the angle and odd values
        /// lower it. Reaching the peak makes it odd, dropping below zero decrements it again, and
        /// reaching zero completes. Starting at 2 gives one rise to the peak and one fall back.
        /// </summary>
        private void UpdateWholeAnimation()
        {
            if (_currentAngle >= _maxAngle)
            {
                //左右向左转的时候,视为1回合 所以次数就-1
                _direction--;
                _currentAngle = _maxAngle;

                //为-1表示按正常次数，如果direction小于0就还原
                if (_direction < 0)
                {
                    _direction = -1;
                }
            }
            else if (_currentAngle < 0)
            {
                //左右向左转的时候,视为1回合 所以次数就-1
                _direction--;

                _currentAngle = 0;

                if (_direction == 0)
                {
                    ActionCompeleted();
                    return;
                }
                else if (_direction < 0)
                {
                    _direction = -1;
                }
            }

            // Handlers receive the angle before this frame's step, clamped to 0 or the peak at
            // turnarounds.
            _param.CurrentAngle = _currentAngle;
            ActionModuleEvent.OnSwingTextUpdateWholeEvent.Invoke(_param);

            if (_direction % 2 == 0)
            {
                // The angle moves by speed times frame time, so the swing rate is in degrees per
                // second whatever the frame rate.
                _currentAngle += Time.deltaTime * _speed;
            }
            else
            {
                _currentAngle -= Time.deltaTime * _speed;
            }

            if (!IsRunning)
            {
                ActionCompeleted();
            }
        }

        /// <summary>
        /// Completes once _blendDatas is empty; this method never changes the list itself.
        /// </summary>
        private void UpdateOneByOneAnimation()
        {
            _time += Time.deltaTime;
            _param.UpdateTime = _time;
            ActionModuleEvent.OnSwingTextUpdateOneByOneEvent.Invoke(_param);

            if (_blendDatas.Count == 0)
            {
                ActionCompeleted();
            }
        }





        /// <summary>
        /// Raises the stop event with the current packet, then resets the timer and drops the
        /// packet.
        /// </summary>
        private void OnStop()
        {
            ActionModuleEvent.OnSwingTextStopEvent.Invoke(_param);
            _time = 0;
            _param = null;
        }


        private SwintTextParam _param;
        #region Reflection Data
        private float _speed = 250;
        private float _currentAngle = 0;
        private float _maxAngle = 45f;
        private bool _isOneByOne;
        /// <summary>
        /// Default half-swing count; every Start that gets past the ignore check replaces it.
        /// </summary>
        private int _direction = 4;
        private float _time = 0;
        /// <summary>
        /// The same instance is handed to handlers in the packet.
        /// </summary>
        private List<object> _blendDatas = new List<object>();
        private BlendDirection _blendDirection;
        #endregion

        /// <summary>
        /// Data packet passed to every swing event; Start leaves the object-typed text properties
        /// unset.
        /// </summary>
        public class SwintTextParam
        {
            public Transform Target { get; set; }
            /// <summary>
            /// 整体文本
            /// </summary>
            public System.Object TextBlendWhole { get; set; }
            public System.Object TextInfo{ get; set; }
            /// <summary>
            /// 单个文字
            /// </summary>
            public System.Object SplitWordTextInfo { get; set; }
            public float TempDelay { get; set; }
            public bool IsOneByOne { get; set; }
            public BlendDirection Direction { get; set; }
            public float CurrentAngle { get; set; }
            public List<System.Object> BlendDatas { get; set; }
            public int DirectionValue { get; set; }
            public float UpdateTime { get; set; }

            public float MaxAngel { get; set; }
            public float Speed { get; set; }
            public float TotalTime { get; set; }
        }
    }
}
