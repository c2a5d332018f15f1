/*
 * Moves a target in world space by a random offset drawn per axis from configured ranges. Prepare
 * records the world position and orders each axis's two bounds into a box around it. It then
 * samples offsets until the resulting point lies inside that box. Start tweens to the chosen point
 * with DOTween and reports completion when the tween ends. Revert and Complete kill the tween and
 * write the original or chosen world position unless Position is ignored, and SyncActionData
 * refreshes the original.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using DG.Tweening;

    internal class ActionRandomMove : ActionBase
    {
        /// <summary>
        /// A world-space position, read from Transform.position rather than localPosition.
        /// </summary>
        private Vector3 originalPos = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        private Tweener tweener = null;
        public static ActionRandomMove Create(float rangeMinX, float rangeMaxX, float rangeMinY, float rangeMaxY, float rangeMinZ, float rangeMaxZ, float duration)
        {
            ActionRandomMove action = new ActionRandomMove();
            Param param = action.Parameter as Param;
            param.rangeMinX = rangeMinX;
            param.rangeMaxX = rangeMaxX;
            param.rangeMinY = rangeMinY;
            param.rangeMaxY = rangeMaxY;
            param.rangeMinZ = rangeMinZ;
            param.rangeMaxZ = rangeMaxZ;
            param.duration = duration;
            return action;
        }

        public new class Param : ParamBase
        {
            public float rangeMinX = 0.0f;
            public float rangeMaxX = 0.0f;
            public float rangeMinY = 0.0f;
            public float rangeMaxY = 0.0f;
            public float rangeMinZ = 0.0f;
            public float rangeMaxZ = 0.0f;
            public float duration = 0.0f;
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
            if (target != null)
            {
                // The offset is drawn once per Prepare, so each Prepare picks a new destination.
                originalPos = target.position;
                targetPosition = originalPos;
                if (param != null)
                {
                    float randomX = 0f;
                    float randomY = 0f;
                    float randomZ = 0f;
                    bool isOk = false;
                    // These are the per-axis min and max of the two bounds. For example, rangeMinX
                    // 3 and rangeMaxX -1 give an X box from originalPos.x - 1 to originalPos.x +
                    // 3.
                    Vector3 min = originalPos + Vector3.Min(new Vector3(param.rangeMinX, param.rangeMinY, param.rangeMinZ), new Vector3(param.rangeMaxX, param.rangeMaxY, param.rangeMaxZ));
                    var max = originalPos + Vector3.Max(new Vector3(param.rangeMinX, param.rangeMinY, param.rangeMinZ), new Vector3(param.rangeMaxX, param.rangeMaxY, param.rangeMaxZ));
                    // Resamples until the point falls inside the box. With all ranges at 0 the
                    // offset is zero, and the first sample passes.
                    while (!isOk)
                    {
                        // If min is greater than max on an axis, Range still returns a value
                        // between the two, and min and max above are ordered per axis to match.
                        randomX = UnityEngine.Random.Range(param.rangeMinX, param.rangeMaxX);
                        randomY = UnityEngine.Random.Range(param.rangeMinY, param.rangeMaxY);
                        randomZ = UnityEngine.Random.Range(param.rangeMinZ, param.rangeMaxZ);
                        var random = new Vector3(randomX, randomY, randomZ);
                        // target.position equals originalPos here, so the point and the box share
                        // the same base.
                        targetPosition = target.position + random;
                        if (min.x <= targetPosition.x && min.y <= targetPosition.y && min.z <= targetPosition.z &&
                            max.x >= targetPosition.x && max.y >= targetPosition.y && max.z >= targetPosition.z)
                        {
                            isOk = true;
                            break;
                        }
                    }
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && target != null && param != null)
            {
                // DOMove works in world space, matching the recorded positions.
                tweener = target.DOMove(targetPosition, param.duration).OnComplete(() =>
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
                Target.position = originalPos;
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (tweener != null)
            {
                // Kill(true) completes the tween; the chosen position is then written explicitly.
                tweener.Kill(true);
                tweener = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                Target.position = targetPosition;
            }
            base.Complete();
        }

        internal override void SyncActionData()
        {
            if (Target != null)
            {
                // Later Revert calls restore this synced world position.
                originalPos = Target.position;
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
