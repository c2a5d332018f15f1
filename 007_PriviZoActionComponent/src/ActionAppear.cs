/*
 * Makes the target appear. Start deactivates its GameObject, Update reports completion once more
 * than 0.1 seconds of frame time have passed, and Complete or Revert reactivate it. When
 * Visibility is among the ignore types, Start reports completion at once and the active state is
 * never touched.
 */
using DG.Tweening;

using System.Collections.Generic;
using PriviZo.ActionComponent;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 显示动作
    /// </summary>
    internal class ActionAppear : ActionBase
    {
        /// <summary>
        /// Seconds accumulated from Time.deltaTime since the last Start. Start resets it so each
        /// run waits the full delay.
        /// </summary>
        private float m_tmCount = 0;

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            m_tmCount = 0;

            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility))
            {
                if (Target != null)
                {
                    Target.gameObject.SetActive(false);
                }
                else
                {
                    // With no target there is nothing to hide, so the action finishes immediately.
                    ActionCompeleted();
                }
            } else
            {
                //此时需要 通知外界 动作已经执行完成
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility))
            {
                if (Target != null)
                {
                    Target.gameObject.SetActive(true);
                }
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility))
            {

                if (Target != null)
                {
                    Target.gameObject.SetActive(true);
                }
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                //解决  重新开始时 闪现的情况
                m_tmCount += Time.deltaTime;
                // The test is strictly greater than 0.1. At a steady 60 fps (deltaTime about
                // 0.0167) the count passes the threshold on roughly the seventh update.
                if (m_tmCount > 0.1f)
                {
                    ActionCompeleted();
                }
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            // Callers can pass this type in ignoreTypes so that Start, Revert and Complete leave
            // the target's active state alone.
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Visibility);
            return types;
        }
    }
}
