/*
 * Tweens a target in local space from its position at Prepare to that position plus param.position
 * scaled by a fixed factor. Prepare lets a non-zero ActionSpeedValue replace the duration and
 * computes the end position once; Start only runs the DOTween local move. Revert and Complete kill
 * the tween and write the original or computed end position unless Position is ignored.
 * SyncActionData refreshes the original.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    /// <summary>
    /// Moves by a scaled local offset.
    /// </summary>
    internal class ActionMoveToLocal : ActionBase
    {
        /// <summary>
        /// Local position at Prepare or at the last SyncActionData; Revert restores it.
        /// </summary>
        private Vector3 originalPos = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        private Tweener tweener = null;

        public static ActionMoveToLocal Create(Vector3 position, float duration)
        {
            ActionMoveToLocal action = new ActionMoveToLocal();
            Param param = action.Parameter as Param;
            param.position = position;
            param.duration = duration;
            return action;
        }

        public class Param : ParamBase
        {
            public Vector3 position = Vector3.zero;
            public float duration = 0f;
        }

        private Param param = null;

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            param = Parameter as Param;
            // Without a target or a Param, both positions keep their defaults.
            if (target != null && param != null)
            {
                if (ActionSpeedValue != 0)
                {
                    param.duration = ActionSpeedValue;
                }
                originalPos = target.localPosition;
                targetPosition = originalPos;
                // Every axis of param.position is scaled by the same constant factor before being
                // added, so a zero offset leaves the end at the original position.
                targetPosition = target.localPosition + param.position * 1f / 0.001824f * 0.5f;
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // Start does not reset the position first, so the tween begins wherever the target
            // currently is.
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && target != null && param != null)
            {
                tweener = target.DOLocalMove(targetPosition, param.duration).OnComplete(() =>
                {
                    ActionCompeleted();
                });
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (tweener != null)
            {
                // Kill(false) skips the completion callback, so Revert does not report the action
                // finished.
                tweener.Kill(false);
                tweener = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                Target.localPosition = originalPos;
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (tweener != null)
            {
                // Kill(true) completes the tween; the end position is then written explicitly.
                tweener.Kill(true);
                tweener = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                Target.localPosition = targetPosition;
            }
            base.Complete();
        }

        internal override void SyncActionData()
        {
            if (Target != null)
            {
                // Later Revert calls restore this synced position.
                originalPos = Target.localPosition;
            }
            base.SyncActionData();
        }

        /// <summary>
        /// 获取使用该动效类型的一系列动效效果。
        /// </summary>
        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.Position);
            return list;
        }
    }
}
