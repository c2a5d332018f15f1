/*
 * Moves a target along local X from an offset start to an offset end while it hops along local Y a
 * set number of times. Each hop is half as high as the one before. Start runs one DOTween X tween
 * and calls DoJump, which chains an up leg and a down leg per hop and calls itself until jumpNum
 * reaches numJumps. The callbacks share two flags, isMoveXRunning and isJumpRunning; completion is
 * reported by whichever callback finds both false. Revert and Complete clear the flags first, then
 * kill every recorded tween and write the start or end position.
 */
namespace PriviZo.ActionComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;

    internal class ActionJumpTo : ActionBase
    {
        private bool isMoveXRunning = false;
        private bool isJumpRunning = false;
        private Vector3 originalPosition = Vector3.zero;
        private Vector3 targetPosition = Vector3.zero;
        /// <summary>
        /// Length of one leg: the duration split over numJumps hops, each made of an up leg and a
        /// down leg.
        /// </summary>
        private float perDuration = 0f;
        private int jumpNum = 0;
        private float yFrom = 0f;
        private float yTo = 0f;
        /// <summary>
        /// Height of the next hop; DoJump halves it each time it runs.
        /// </summary>
        private float jumpHeight = 0f;
        private float numJumps = 0;
        /// <summary>
        /// Every up and down tween that has been created, so Revert and Complete can kill them all.
        /// </summary>
        private List<Tweener> tweenerJumps = null;
        private Tweener tweenerMoveX = null;

        public static ActionJumpTo Create(float xFrom, float xTo, float jumpHeight, int numJumps, float duration)
        {
            ActionJumpTo action = new ActionJumpTo();
            Param param = action.Parameter as Param;
            param.xFrom = xFrom;
            param.xTo = xTo;
            param.jumpHeight = jumpHeight;
            param.numJumps = numJumps;
            param.duration = duration;
            return action;
        }

        public class Param : ParamBase
        {
            public float xFrom = 0f;
            public float xTo = 0f;
            public float jumpHeight = 1f;
            public int numJumps = 1;
            public float duration = 0f;
        }

        private Param param = null;
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            param = Parameter as Param;
            if (ActionSpeedValue != 0)
            {
                param.duration = ActionSpeedValue;
            }
            // Non-positive counts and heights fall back to 1, which also keeps DoJump from
            // dividing by zero hops.
            if (param.numJumps <= 0)
            {
                param.numJumps = 1;
            }
            if (param.jumpHeight <= 0f)
            {
                param.jumpHeight = 1f;
            }
            jumpHeight = param.jumpHeight;
            numJumps = param.numJumps;
            originalPosition = target.localPosition;
            targetPosition = originalPosition;
            // The end position adds xTo to the starting local X and keeps Y and Z. xFrom only
            // shifts the start, which happens in Start.
            targetPosition = new Vector3(originalPosition.x + param.xTo, target.localPosition.y, target.localPosition.z);
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            param = Parameter as Param;
            // These are reset on each run, so a restarted action counts hops from zero with a
            // fresh tween list.
            jumpNum = 0;
            tweenerJumps = new List<Tweener>();
            isMoveXRunning = true;
            isJumpRunning = true;
            // If Position is ignored or there is no target, all movement is skipped and the action
            // finishes at once.
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && target != null)
            {
                // xFrom is an offset from the current X, while the X tween heads for
                // originalPosition.x plus xTo. For example, with x 10, xFrom -2 and xTo 5, the
                // move starts at 8 and ends at 15.
                target.localPosition = new Vector3(target.localPosition.x + param.xFrom, target.localPosition.y, target.localPosition.z);
                tweenerMoveX = target.DOLocalMoveX(originalPosition.x + param.xTo, param.duration).OnComplete(() =>
                {
                    isMoveXRunning = false;
                    // Completion comes from whichever ends last: the X tween or the hop chain.
                    if (isMoveXRunning == false && isJumpRunning == false)
                    {
                        ActionCompeleted();
                    }
                });
                DoJump(target, param);
            }
            else
            {
                ActionCompeleted();
            }
        }

        private void DoJump(Transform target, Param param)
        {
            if (Target != null)
            {
                // For example, a duration of 2 with numJumps 4 gives 0.25 seconds for each up leg
                // and each down leg.
                perDuration = param.duration / param.numJumps / 2;
                // Each hop rises from the current Y, which the previous down leg has just returned
                // to.
                yFrom = target.localPosition.y;
                yTo = target.localPosition.y + jumpHeight;
                // The next hop rises half as high, so a starting height of 1 gives hops of 1, 0.5
                // and 0.25.
                jumpHeight = jumpHeight / 2;
                Tweener tweener = Target.DOLocalMoveY(yTo, perDuration).OnComplete(() =>
                {
                    // Callbacks check isJumpRunning, so once Revert or Complete has cleared it,
                    // finishing tweens start no further legs.
                    if (isJumpRunning)
                    {
                        Tweener tweener2 = Target.DOLocalMoveY(yFrom, perDuration).OnComplete(() =>
                        {
                            if (isJumpRunning)
                            {
                                jumpNum++;
                                if (jumpNum == param.numJumps)
                                {
                                    isJumpRunning = false;
                                    if(isMoveXRunning == false && isJumpRunning == false)
                                    {
                                        ActionCompeleted();
                                    }
                                }
                                else
                                {
                                    // The next hop is started only from a finished tween's
                                    // callback, so the chain grows one hop at a time.
                                    DoJump(target, param);
                                }
                            }
                        });
                        tweenerJumps.Add(tweener2);
                    }
                });
                tweenerJumps.Add(tweener);
            }
        }

        internal override void Revert()
        {
            jumpNum = 0;
            isMoveXRunning = false;
            // The flags are cleared before killing, so any callback that Kill(true) fires does
            // nothing further in the hop chain.
            isJumpRunning = false;
            if (tweenerJumps != null)
            {
                for (int i = tweenerJumps.Count - 1; i >= 0; i--)
                {
                    Tweener tweener = tweenerJumps[i];
                    if (tweener != null)
                    {
                        // Hop tweens are completed as they are killed, but the position is
                        // overwritten below anyway.
                        tweener.Kill(true);
                    }
                }
                tweenerJumps.Clear();
                tweenerJumps = null;
            }
            if (tweenerMoveX != null)
            {
                // The X tween is stopped without completion, so its callback does not report the
                // action finished.
                tweenerMoveX.Kill(false);
                tweenerMoveX = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                Target.localPosition = originalPosition;
            }
            base.Revert();
        }

        internal override void Complete()
        {
            jumpNum = 0;
            isMoveXRunning = false;
            isJumpRunning = false;
            if (tweenerJumps != null)
            {
                for (int i = tweenerJumps.Count - 1; i >= 0; i--)
                {
                    Tweener tweener = tweenerJumps[i];
                    if (tweener != null)
                    {
                        tweener.Kill(true);
                    }
                }
                tweenerJumps.Clear();
                tweenerJumps = null;
            }
            if (tweenerMoveX != null)
            {
                // Kill(true) completes the X tween here, so its callback runs with both flags
                // already false.
                tweenerMoveX.Kill(true);
                tweenerMoveX = null;
            }
            if (!CheckIsContainIgnoreType(ActionEffectType.Position) && Target != null)
            {
                // targetPosition keeps the Y read at Prepare, so no hop offset remains.
                Target.localPosition = targetPosition;
            }
            base.Complete();
        }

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
