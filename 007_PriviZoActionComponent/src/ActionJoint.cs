/*
 * Runs several actions side by side and finishes only when all have stopped. Create wraps the
 * given actions and returns null for none. Prepare copies them into a running list, maps
 * GradualScale children onto a 0 to 1 range, and hands each child this action's speed value and
 * move end position. Update then drives the running list, drops children as they stop, and
 * completes once it is empty. Revert and Complete reach only the children still listed, then empty
 * the list.
 */
using DG.Tweening;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 动作之间关联
    /// </summary>
    internal class ActionJoint : ActionAssemble
    {
        public static ActionJoint Create(params ActionBase[] prms)
        {
            if (prms == null || prms.Length == 0)
                return null;
            List<ActionBase> actions = new List<ActionBase>(prms);
            return Create(actions);
        }

        public static ActionJoint Create(List<ActionBase> actions)
        {
            if (actions == null || actions.Count == 0)
                return null;
            ActionJoint p = new ActionJoint();
            Param param = p.Parameter as Param;
            param.actions = actions;
            return p;
        }

        private List<ActionBase> runingActions;
        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);

            m_param = Parameter as Param;
            if (m_param != null && m_param.actions != null)
            {
                // A copy, so removing finished children never alters the Param's action list.
                runingActions = new List<ActionBase>(m_param.actions);

                for (int i = 0; i < runingActions.Count; i++)
                {
                    if (runingActions[i] is ActionGradualScale) {
                        var action = runingActions[i] as ActionGradualScale;
                        if (action.param != null)
                        {
                            //先用 关联动作的执行进度 缓动一个0-1数值 
                            action.param.from = 0.0f;
                            action.param.to = 1.0f;
                        }
                    }
                    //关联动作时 速度/移动终止坐标 由外部控制
                    runingActions[i].ActionSpeedValue = this.ActionSpeedValue;
                    runingActions[i].ActionMoveEndPostion = this.ActionMoveEndPostion;
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
        }

        internal override void Revert()
        {
            if (runingActions != null)
            {
                foreach (var action in runingActions)
                {
                    action.Revert();
                }
                runingActions.Clear();
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (runingActions != null)
            {
                foreach (var action in runingActions)
                {
                    action.Complete();
                }
                runingActions.Clear();
            }
            base.Complete();
        }


        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                if (runingActions != null)
                {
                    int idx = 0;
                    // After a removal the for loop breaks and the while restarts it at the same
                    // index, which now holds the next child, so every remaining child is still
                    // updated once this frame. For example, with [A, B, C], if B stops it is
                    // removed, the list becomes [A, C], idx stays 1 and C is updated next.
                    while (idx < runingActions.Count)
                    {
                        for (; idx < runingActions.Count; idx++)
                        {
                            runingActions[idx].Update();
                            if (!runingActions[idx].IsRunning)
                            {
                                runingActions.RemoveAt(idx);
                                break;
                            }
                        }
                    }

                    if (runingActions.Count == 0)
                    {
                        ActionCompeleted();
                    }
                }
                else
                {
                    // With no running list (Prepare never ran or found no action list) the joint
                    // finishes at once.
                    ActionCompeleted();
                }
            }
        }

    }
}
