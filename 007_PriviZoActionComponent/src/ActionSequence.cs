/*
 * Runs its child actions one after another in list order. Start begins the first child through
 * RunNextAction, and each Update drives the current child. When that child stops, the next one is
 * started with this sequence's speed value, move end position, sound path, target and ignore
 * types. After the last child the sequence completes and resets. Revert touches only the current
 * child, while Complete falls through to ActionAssemble and completes every child.
 */
using DG.Tweening;

using System.Collections.Generic;
using UnityEngine;


namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 动作序列 按动作添加的顺序进行 动作的执行
    /// </summary>
    internal class ActionSequence : ActionAssemble
    {
        public static ActionSequence Create(params ActionBase[] prms)
        {
            if (prms == null || prms.Length == 0)
                return null;
            List<ActionBase> actions = new List<ActionBase>(prms);
            return Create(actions);
        }
        public static ActionSequence Create(List<ActionBase> actions)
        {
            if (actions == null || actions.Count == 0)
                return null;
            ActionSequence p = new ActionSequence();
            Param param = p.Parameter as Param;
            param.actions = actions;
            return p;
        }


        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
        }

        /// <summary>
        /// Index of the child now running, or -1 before the first. RunNextAction reads it, so it
        /// must be -1 when Start runs; Update and Revert set it back.
        /// </summary>
        private int currentIdx = -1;
        private ActionBase current = null;
        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            if (target != null && m_param != null && m_param.actions != null && m_param.actions.Count > 0)
            {
                if (RunNextAction() == null)
                {
                    ActionCompeleted();
                }
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (current != null)
            {
                current.Revert();
            }
            currentIdx = -1;
            base.Revert();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                if (current != null)
                {
                    current.Update();
                    if (!current.IsRunning)
                    {
                        if (RunNextAction() == null)
                        {
                            ActionCompeleted();
                            currentIdx = -1;
                            current = null;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 执行下一个动作
        /// </summary>
        /// <returns></returns>
        private ActionBase RunNextAction()
        {
            int nextIdx = currentIdx + 1;
            // Example with three children: while the last one runs, currentIdx is 2 and nextIdx 3
            // is not below Count 3, so null is returned and Update completes the sequence.
            if (m_param.actions.Count > nextIdx)
            {
                current = m_param.actions[nextIdx];
                // These settings are copied just before each child starts, so a change to this
                // sequence's values still reaches the children not yet started.
                current.ActionSpeedValue = this.ActionSpeedValue;
                current.ActionMoveEndPostion = this.ActionMoveEndPostion;
                current.ActionSoundPath = this.ActionSoundPath;
                if (current != null)
                {
                    currentIdx = nextIdx;
                    current.Start(Target, IgnoreTypes);
                    return current;
                }
            }
            return null;
        }

    }
}
