/*
 * Hides the target by deactivating its GameObject, then reports completion after a short hold.
 * Start deactivates the target unless Visibility is ignored or there is no target; in those cases
 * it completes at once. Update adds up frame time and completes once the total passes 0.1 seconds.
 * Revert reactivates the target and Complete deactivates it again, each under the same ignore
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    //消失
    internal class ActionDisappear : ActionBase
    {
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // Resetting the counter makes a reused action wait the full hold again.
            m_tmCount = 0;
            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility)&& Target != null)
            {
                Target.gameObject.SetActive(false);
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility) && Target != null)
            {
                Target.gameObject.SetActive(true);
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (!CheckIsContainIgnoreType(ActionEffectType.Visibility) && Target != null)
            {
                Target.gameObject.SetActive(false);
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                m_tmCount = m_tmCount + Time.deltaTime;
                // At 60 frames per second each frame adds about 0.0167, so the strict comparison
                // passes after about seven frames.
                if (m_tmCount > 0.1f)
                {
                    ActionCompeleted();
                }
            }
        }

        private float m_tmCount = 0;

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            var actionEffectTypes = new List<ActionEffectType>();
            actionEffectTypes.Add(ActionEffectType.Visibility);
            return actionEffectTypes;
        }
    }
}
