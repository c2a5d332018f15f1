/*
 * Places a target at an offset start and tweens it back, in local space, to where it stood when
 * Prepare ran. Prepare records that position as both the original and the target. It builds the
 * start by adding ActionMoveEndPostion when that is non-zero, or param.position otherwise. Start
 * jumps to the start and runs a DOTween local move whose completion reports the action finished.
 * Revert and Complete kill that tween and write the original or target position unless Position is
 * ignored.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    internal class ActionMoveFromLocal : ActionBase
    {
        private Vector3 originalPosition = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        private Vector3 startPosition = Vector3.zero;
        private Tweener tweener = null;
        public static ActionMoveFromLocal Create(Vector3 position, float duration)
        {
            ActionMoveFromLocal action = new ActionMoveFromLocal();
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

        /// <summary>
        /// 注意：动效组预览时所有动作startPosition=target.localPosition，StartWithTarget中已设置其为初始位置
        /// </summary>
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            // target is dereferenced without a check, so Prepare needs a non-null target.
            originalPosition = target.localPosition;
            // The target position equals the original, so the move ends where the object began.
            targetPosition = target.localPosition;
            startPosition = target.localPosition;
            param = Parameter as Param;
            if (param != null)
            {
                if (ActionSpeedValue != 0)
                {
                    param.duration = ActionSpeedValue;
                }
            }
            // A non-zero end offset from the base class takes priority over param.position. For
            // example, position (0,100,0) from (5,5,0) starts the move at (5,105,0).
            if (ActionMoveEndPostion != Vector3.zero)
            {
                startPosition += ActionMoveEndPostion;
            }
            else if (param != null)
            {
                startPosition += param.position;
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // param is set only in Prepare, so Start without an earlier Prepare finishes
            // immediately.
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && target != null && param != null)
            {
                // Snaps to the offset start before tweening back.
                target.localPosition = startPosition;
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
                // Kill(false) stops the tween without firing OnComplete.
                tweener.Kill(false);
                tweener = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                Target.localPosition = originalPosition;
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

        /// <summary>
        /// 同步动作数据，用于在工具编辑时 同步最新的位置信息
        /// </summary>
        internal override void SyncActionData()
        {
            if (Target != null)
            {
                // Later Revert calls restore this synced position.
                originalPosition = Target.localPosition;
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
