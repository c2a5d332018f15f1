/*
 * Waits a set number of seconds and then reports completion. Start records Time.time. While the
 * action is running, Update completes it once the elapsed time reaches delayTime. If there is no
 * Param, Start completes the action at once. Revert and Complete only defer to the base class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    // 延迟
    /// </summary>
    internal class ActionDelay : ActionBase
    {
        private float startTime = 0.0f;
        private Param m_param = null;

        public class Param : ParamBase
        {
            public float delayTime = 0;
        }

        public static ActionDelay Create(float delay)
        {
            ActionDelay action = new ActionDelay();
            var param = action.Parameter as Param;
            param.delayTime = delay;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // Time.time is scaled game time, so a change to Time.timeScale stretches or shrinks
            // the wait.
            startTime = Time.time;
            if (null == m_param)
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            base.Revert();
        }

        internal override void Complete()
        {
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                if (null != m_param)
                {
                    // For example, a start at 10.0 with a delay of 2 completes on the first Update
                    // at or after 12.0; a delay of 0 or less completes on the first Update.
                    if (Time.time - startTime >= m_param.delayTime)
                    {
                        ActionCompeleted();
                    }
                }
            }
        }
    }
}
