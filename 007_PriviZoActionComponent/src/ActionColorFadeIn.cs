/*
 * Fades the target in by attaching a FadeEffect component to it, and finishes when that component
 * raises OnFadeComplete. The duration comes from Create and can be replaced in Prepare by a
 * non-zero ActionSpeedValue. Start creates the component. Revert or Complete unsubscribe, tell the
 * component to revert or finish, and destroy it immediately, clearing the field so a later Start
 * can attach a fresh one.
 */
using DG.Tweening;

using System;
using System.Collections.Generic;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 淡入动作（出场动作）
    /// </summary>
    internal class ActionColorFadeIn : ActionBase
    {
        private FadeEffect effect = null;


        public static ActionColorFadeIn Create(float fadeTime)
        {
            ActionColorFadeIn p = new ActionColorFadeIn();
            Param param = p.Parameter as Param;
            param.m_fadeTime = fadeTime;
            return p;
        }

        public class Param : ParamBase
        {
            public float m_fadeTime;
        }


        Param param = null;
        internal override void Prepare(UnityEngine.Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            param = Parameter as Param;
            if (param != null)
            {
                // A non-zero speed value replaces the fade time. Create(0.5) with ActionSpeedValue
                // 2 fades over 2; with 0 it keeps 0.5.
                if (this.ActionSpeedValue != 0)
                {
                    param.m_fadeTime = this.ActionSpeedValue;
                }
            }
        }
        internal override void Start(UnityEngine.Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // Completes immediately when Fade is ignored, the target or parameters are missing, or
            // the time is zero or negative, since no effect is created and no fade event would
            // arrive.
            if (!CheckIsContainIgnoreType(ActionEffectType.Fade) && !(target == null || param == null || param.m_fadeTime <= 0))
            {
                //目标 变透明
                if (effect == null)
                {
                    // The component is added only when none is held; Revert and Complete clear the
                    // field.
                    effect = Target.gameObject.AddComponent<FadeEffect>();
                    effect.OnFadeComplete += Effect_OnFadeComplete;
                    effect.PlayFadeEffect(Target.gameObject, true, param.m_fadeTime);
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
                    // Unsubscribing before Complete keeps any OnFadeComplete raised while
                    // finishing from reaching ActionCompeleted here.
                    effect.OnFadeComplete -= Effect_OnFadeComplete;
                    effect.Complete();
                    UnityEngine.Object.DestroyImmediate(effect);
                    effect = null;
                }
            }
            base.Complete();
        }
        private void Effect_OnFadeComplete(object sender, EventArgs e)
        {
            ActionCompeleted();
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> types = new List<ActionEffectType>();
            types.Add(ActionEffectType.Fade);
            return types;
        }
    }
}
