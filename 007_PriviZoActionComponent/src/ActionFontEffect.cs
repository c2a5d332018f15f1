/*
 * Runs a font change (style, size, italic or bold) on a target's text through a TextEffect
 * component added for the run, and completes once the duration has passed on Time.time. Start
 * picks the change from the parameter's strName, Update only watches the clock, and Revert or
 * Complete hand over to the component and then destroy it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 文本效果
    /// </summary>
    internal class ActionFontEffect : ActionBase 
    {
        /// <summary>
        /// 参数类
        /// </summary>
        public new class Param : ParamBase
        {
            /// <summary>
            /// 变化的结果
            /// </summary>
            public string to = null;
            /// <summary>
            /// 持续时间
            /// </summary>
            public float duration = 0.0f;
        }

        private float m_fBeginTime;

        /// <summary>
        /// 文本效果组件
        /// </summary>
        private TextEffect effect = null;

        /// <summary>
        /// Builds an action with its target value and duration already written into the Param
        /// instance exposed by Parameter.
        /// </summary>
        public static ActionFontEffect Create(string to, float duration)
        {
            ActionFontEffect actionFont = new ActionFontEffect();
            (actionFont.Parameter as Param).to = to;
            (actionFont.Parameter as Param).duration = duration;
            return actionFont;
        }

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
        }

        /// <summary>
        /// 动作开始
        /// </summary>
        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            Param p = Parameter as Param;
            if (p != null)
            {
                //执行总时间为0
                if (p.duration <= 0)
                {
                    // With no duration, no component is added and m_fBeginTime is not refreshed,
                    // so Update compares against whatever begin time it already holds.
                    return;
                }
                // A nonzero ActionSpeedValue replaces the duration and is written back into the
                // parameter, so it also governs Update's end check.
                if (ActionSpeedValue != 0)
                {
                    p.duration = ActionSpeedValue;
                }
                m_fBeginTime = Time.time; // 记录开始时间
                effect = target.gameObject.AddComponent<TextEffect>();
                // Any other strName leaves the TextEffect added but never played; it is still
                // destroyed by Revert or Complete.
                switch (p.strName)
                {
                    case "FontStyle":
                        effect.PlayTextEffect(target.gameObject, TextEffectStyle.TextFontStyle, p.to, p.duration, ParagraphInfoIndex);
                        break;
                    case "FontSize":
                        effect.PlayTextEffect(target.gameObject, TextEffectStyle.TextFontSize, p.to, p.duration, ParagraphInfoIndex);
                        break;
                    case "FontItalic":
                        effect.PlayTextEffect(target.gameObject, TextEffectStyle.TextFontItalic, p.to, p.duration, ParagraphInfoIndex);
                        break;
                    case "FontBold":
                        effect.PlayTextEffect(target.gameObject, TextEffectStyle.TextFontBold, p.to, p.duration, ParagraphInfoIndex);
                        break;
                }
                return;
            }
        }

        /// <summary>
        /// 动作回退
        /// </summary>
        internal override void Revert()
        {
            if (Target != null)
            {
                if (effect != null)
                {
                    // The component undoes its change first, and DestroyImmediate then removes it
                    // at once rather than at the end of the frame.
                    effect.Revert();
                    Object.DestroyImmediate(effect);
                    effect = null;
                }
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
                if (effect != null)
                {
                    effect.Complete();
                    Object.DestroyImmediate(effect);
                    effect = null;
                }
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                float fNow = Time.time;
                float duration = (Parameter as Param).duration;
                // The action completes on the first frame after begin time plus duration. For
                // example, starting at 10 s with duration 2 completes on the first frame past 12
                // s.
                if ((m_fBeginTime + duration) < fNow)
                {
                    ActionCompeleted();
                }
            }
        }
    }
}
