/*
 * Turns a target once by a fixed Euler offset over a duration, at a constant rate on each axis.
 * Prepare reads the target's current angles and fixes the start, end and per-second rate. Start
 * only checks the ignore list. Update then steps each axis toward its end until all three arrive.
 * Revert puts the starting angles back, while Complete snaps straight to the end angles.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 绕Z轴旋转一次 旋转一定角度
    /// （原setion中的旋转一次并执行下一个动作）
    /// </summary>
    internal class ActionRotateBy : ActionBase
    {
        private Vector3 currentAngle = Vector3.zero;
        private Vector3 endAngle = Vector3.zero;
        private Vector3 _oldAngle = Vector3.zero;

        private Vector3 speedAngle = Vector3.zero;
        public Param m_param = null;

        /// <summary>
        /// 旋转一次 旋转一定角度
        /// </summary>
        /// <param name="byAngle">旋转一定度数</param>
        /// <param name="duration">所需时间</param>
        public static ActionRotateBy Create(Vector3 byAngle, float duration)
        {
            //xml中是正逆,所以要取反，为了不影响后面PPT里保存的功能的正确性
            byAngle = -byAngle;
            ActionRotateBy action = new ActionRotateBy();

            Param p = action.Parameter as Param;
            // Create stores the negated input and Prepare negates it again, so the end angle is
            // the current angle plus the value passed to Create.
            p.byAngle = byAngle;
            p.duration = duration;

            return action;
        }

        public class Param : ParamBase
        {
            public Vector3 byAngle;
            public float duration = 0f;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);

            m_param = Parameter as Param;
            if (target != null && m_param != null)
            {
                if (ActionSpeedValue != 0)
                {
                    // A nonzero ActionSpeedValue replaces the duration and is written back into
                    // Param.
                    m_param.duration = ActionSpeedValue;
                }
                // Revert and Complete both use these values, so Prepare must run before either;
                // endAngle first equals the old angle so it stays valid if the block below throws.
                _oldAngle = target.eulerAngles;
                endAngle = _oldAngle;
                try
                {
                    currentAngle = target.eulerAngles;

                    endAngle = -m_param.byAngle + currentAngle;
                    // Example: Create with (0, 0, 90) and duration 2 on a target at z = 10 gives
                    // an endAngle z of 100 and a speedAngle z of 45 per second.
                    speedAngle = -m_param.byAngle / m_param.duration;
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            //如果需要Ignore就直接Complete
            if (CheckIsContainIgnoreType(ActionEffectType.Rotation))
            {
                ActionCompeleted();
            }
            else
            {

            }
        }

        internal override void Revert()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Rotation) && Target != null)
            {
                Target.eulerAngles = _oldAngle;
            }

            base.Revert();

        }

        internal override void Complete()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Rotation) && Target != null)
            {
                Target.eulerAngles = endAngle;
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();

                // Continuing the example, a 0.5 s frame adds 22.5 to z; after 2 s in total, z
                // reaches 100 and is held there by the clamp.
                Vector3 movementPerFrame = speedAngle * Time.deltaTime;
                currentAngle = currentAngle + movementPerFrame;
                // Each axis is capped in its direction of travel, so it stops at its end
                // value and never overshoots.
                currentAngle.x = ClampToEnd(currentAngle.x, endAngle.x, speedAngle.x);
                currentAngle.y = ClampToEnd(currentAngle.y, endAngle.y, speedAngle.y);
                currentAngle.z = ClampToEnd(currentAngle.z, endAngle.z, speedAngle.z);

                // Completion is reached once every axis has arrived at its end value.
                if (currentAngle == endAngle)
                {
                    // The rotation below is still written in this same frame, so the target ends
                    // exactly on endAngle.
                    ActionCompeleted();
                }

                Target.rotation = Quaternion.Euler(currentAngle);
            }
        }

        private static float ClampToEnd(float value, float end, float speed)
        {
            // With zero speed, Min is chosen; that axis already equals its end because end =
            // current + 0, so it stays put.
            return speed >= 0 ? Mathf.Min(value, end) : Mathf.Max(value, end);
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> retValue = new List<ActionEffectType>();
            retValue.Add(ActionEffectType.Rotation);
            return retValue;
        }
    }
}
