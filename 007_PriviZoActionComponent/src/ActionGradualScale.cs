/*
 * Scales a target transform from an optional start factor to a target factor with a DOTween scale
 * tween, and lets callers jump back to the earlier scale or forward to the end. Create fills the
 * Param held in ActionBase.Parameter. Prepare and Start both read that Param, let a non-zero
 * ActionSpeedValue replace its duration, and record originalScale and targetScale from the
 * target's current localScale. Revert and Complete kill the live tween and write one of those two
 * recorded scales, guarded by doAction. SyncActionData re-reads the current scale as the new
 * original.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using DG.Tweening;
    using System.Linq;

    internal class ActionGradualScale : ActionBase
    {
        /// <summary>
        /// Scale read from the target when Prepare, Start or SyncActionData runs; Revert writes it
        /// back.
        /// </summary>
        private Vector3 originalScale = Vector3.one;
        /// <summary>
        /// End scale that Complete writes. Start sets it to the start scale times param.to, e.g. a
        /// start of (2,2,2) with to 1.5 gives (3,3,3).
        /// </summary>
        private Vector3 targetScale = Vector3.one;
        /// <summary>
        /// 渐变放大/缩小。
        /// </summary>
        /// <param name="from">> 0：指定放大/缩小后的起始比例；= 0：动作开始时，获取目标对象当前缩放比例作为起始比例。</param>
        /// <param name="to">比例，设置放大/缩小后的目标比例</param>
        /// <param name="duration">时间，控制每个比例缩小或放大花费的持续时间。如果设置为 0，则在一帧内直接跳到目标状态。</param>
        public static ActionGradualScale Create(float from, float to, float duration)
        {
            // The as-cast result is dereferenced directly, so this only works when Parameter holds
            // this class's Param.
            ActionGradualScale action = new ActionGradualScale();
            Param param = action.Parameter as Param;
            param.from = from;
            param.to = to;
            param.duration = duration;
            return action;
        }

        public class Param : ParamBase
        {
            public float from = 1f;
            public float to = 1f;
            public float duration = 0f;
        }

        public Param param = null;

        private Tweener tweener = null;
        /// <summary>
        /// True only while the scale effect is applied, so Revert and Complete leave the target
        /// alone when Start skipped the Scale effect.
        /// </summary>
        private bool doAction = false;

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            param = Parameter as Param;
            if (param != null)
            {
                // A non-zero speed value replaces the duration, and it is written into the Param
                // itself, so the change persists.
                if (ActionSpeedValue != 0)
                {
                    param.duration = ActionSpeedValue;
                }
            }
            if (target != null)
            {
                originalScale = target.localScale;
                // This end scale does not apply param.from; Start recomputes it after applying
                // from.
                targetScale = target.localScale * param.to;
                doAction = true;
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            if (target == null)
            {
                Debug.LogError("Action must run with a GameObject!!");
            }
            else
            {
                param = Parameter as Param;
                if (param == null)
                {
                    Debug.LogError("ActionGraduleScale.StartWithTarget, param invalid!! It's not a Param value!");
                    return;
                }
                base.Start(target, ignoreTypes);
                if(ActionSpeedValue != 0)
                {
                    param.duration = ActionSpeedValue;
                }
                originalScale = target.localScale;
                targetScale = originalScale;

                // When Scale is in the ignore list, the target is left untouched and the action
                // reports itself finished at once.
                if (ignoreTypes != null && ignoreTypes.Contains(ActionEffectType.Scale))
                {
                    doAction = false;
                    ActionCompeleted();
                }
                else
                {
                    doAction = true;
                    // A from of 0 means the tween starts at the current scale. Otherwise the
                    // current scale is multiplied first, e.g. scale 2 with from 0.5 starts at 1.
                    if (param.from != 0)
                    {
                        target.localScale *= param.from;
                    }
                    targetScale = target.localScale * param.to;
                    // The tween's end equals targetScale, and its completion callback reports the
                    // action finished.
                    tweener = target.DOScale(target.localScale * param.to, param.duration).OnComplete(() =>
                    {
                        ActionCompeleted();
                    });
                }
            }
        }

        internal override void Revert()
        {
            if (tweener != null)
            {
                // Kill(false) stops the tween where it is without firing OnComplete, so Revert
                // does not report completion.
                tweener.Kill(false);
                tweener = null;
            }
            if (doAction && Target != null)
            {
                Target.localScale = originalScale;
            }
            doAction = false;
            base.Revert();
        }

        internal override void Complete()
        {
            if (tweener != null)
            {
                // Kill(true) jumps the tween to its end before removing it. The recorded
                // targetScale is then written explicitly as well.
                tweener.Kill(true);
                tweener = null;
            }
            if (doAction && Target != null)
            {
                Target.localScale = targetScale;
            }
            base.Complete();
        }

        internal override void SyncActionData()
        {
            if (Target != null)
            {
                // Later Revert calls restore this synced scale instead of the one read at Prepare
                // or Start.
                originalScale = Target.localScale;
            }
            base.SyncActionData();
        }

        /// <summary>
        /// 获取使用该动效类型的一系列动效效果。
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Scale);
            return list;
        }
    }
}
