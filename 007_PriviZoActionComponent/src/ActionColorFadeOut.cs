/*
 * Fades a target out by adding a FadeEffect component to it, and reports completion when that
 * component raises its fade-complete event. Create fills the Param of a new action. Prepare picks
 * that Param up and replaces the fade time with ActionSpeedValue when that value is nonzero. Start
 * adds the component and plays the fade, or completes at once when Fade is ignored, there is no
 * target or Param, or the time is not positive. Revert and Complete both unhook the handler, let
 * the effect restore or finish, and destroy it so that a later Start can add a fresh one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    //渐出动画
    internal class ActionColorFadeOut : ActionBase
    {
        private FadeEffect effect = null;
        private Param param = null;

        public class Param : ParamBase
        {
            public float m_FadeTime;
            public bool m_isDeleteSelf = false;

            public Param() : base()
            {
            }
        }

        public static ActionColorFadeOut Create(float fadeTime, bool m_isDeleteSelf)
        {
            ActionColorFadeOut action = new ActionColorFadeOut();
            // Relies on the new action's Parameter already holding a Param; the as cast gives null
            // for any other ParamBase type.
            var param = action.Parameter as Param;
            param.m_FadeTime = fadeTime;
            param.m_isDeleteSelf = m_isDeleteSelf;
            return action;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            param = Parameter as Param;
            if (param != null)
            {
                // A nonzero speed value replaces the time given to Create: for example, Create(1,
                // false) with ActionSpeedValue 2 fades over 2 seconds, while a speed value of 0
                // keeps the 1.
                if (ActionSpeedValue != 0)
                {
                    param.m_FadeTime = ActionSpeedValue;
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // The null check uses the target argument, but the component is added through the
            // Target property set up by base.Start.
            if (!CheckIsContainIgnoreType(ActionEffectType.Fade)&&target!=null && param != null && param.m_FadeTime > 0)
            {
                // Keeps a repeated Start from adding a second FadeEffect while the first one still
                // exists.
                if (effect == null)
                {
                    effect = Target.gameObject.AddComponent<FadeEffect>();
                    effect.OnFadeComplete += Effect_OnFadeComplete;
                    // Passing false selects the fade-out direction, from alpha 1 down to 0.
                    effect.PlayFadeEffect(Target.gameObject, false, param.m_FadeTime);
                }
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (Target != null)
            {
                if (effect != null)
                {
                    effect.Revert();
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    // DestroyImmediate removes the component at once instead of at the end of the
                    // frame, and clearing the field lets the next Start create a new effect.
                    UnityEngine.Object.DestroyImmediate(effect);
                    effect = null;
                }
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (Target != null)
            {
                if (effect != null)
                {
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    effect.Complete();
                    UnityEngine.Object.DestroyImmediate(effect);
                    effect = null;
                }
            }
            base.Complete();
        }

        private void Effect_OnFadeComplete(object sender, System.EventArgs e)
        {
            ActionCompeleted();
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            var actionEffectTypes = new List<ActionEffectType>();
            actionEffectTypes.Add(ActionEffectType.Fade);
            return actionEffectTypes;
        }
    }
}
