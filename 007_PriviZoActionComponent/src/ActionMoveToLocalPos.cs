/*
 * Tweens a target in local space from where it is at Prepare by a fixed offset. The offset comes
 * from ActionMoveEndPostion when that is non-zero and from param.position otherwise. Prepare
 * records the original and end positions, and Start runs a DOTween local move whose completion
 * reports the action finished. Revert and Complete kill the tween and write one of the two
 * recorded positions unless Position is ignored. SyncActionData refreshes the original.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    internal class ActionMoveToLocalPos : ActionBase
    {
        private Vector3 originalPos = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        private Tweener tweener = null;
        public static ActionMoveToLocalPos Create(Vector3 position, float duration)
        {
            ActionMoveToLocalPos action = new ActionMoveToLocalPos();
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
            if (param != null)
            {
                // A non-zero speed value replaces the duration stored in the Param.
                if (ActionSpeedValue != 0)
                {
                    param.duration = ActionSpeedValue;
                }
            }
            // With no target, both positions keep their zero defaults.
            if (target != null)
            {
                originalPos = target.localPosition;
                targetPosition = target.localPosition;
                // For example, at (1,2,0) with a zero end offset and param.position (3,0,0), the
                // end position is (4,2,0).
                if (ActionMoveEndPostion != Vector3.zero)
                {
                    targetPosition += ActionMoveEndPostion;
                }
                else
                {
                    if (param != null)
                    {
                        targetPosition += param.position;
                    }
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            // The action finishes without moving if Position is ignored, if there is no target, or
            // if the Param is not of this type.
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
                // Kill(false) leaves the tween unfinished and skips its completion callback.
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
