/*
 * Holds a list of child actions and drives them together, forwarding Prepare, Start, Update,
 * Revert and Complete to every child in list order. Revert and Complete reach the children before
 * the base class. Start completes the assemble at once when there are no children. With children,
 * this class's Update only forwards and never completes the action itself. Effect types are the
 * union of the children's types.
 */
using DG.Tweening;

using System;
using System.Collections.Generic;

using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 多个动作的合集
    /// </summary>
    public class ActionAssemble : ActionBase
    {
        /// <summary>
        /// Set from Parameter in Prepare and read by every other method, so Prepare must run first;
        /// subclasses reassign it too. If it stays null, Start completes immediately and the other
        /// methods skip the children.
        /// </summary>
        protected Param m_param = null;
        public class Param : ParamBase
        {
            public List<ActionBase> actions = null;
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
            if (m_param != null && m_param.actions != null&& m_param.actions.Count>0)
            {
                for (int i =0;i<m_param.actions.Count;i++)
                {
                    // Children are prepared with the target only; the ignore types reach them in
                    // Start.
                    m_param.actions[i].Prepare(target);
                }
            }
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            if (m_param != null && m_param.actions != null&& m_param.actions.Count>0)
            {
                for (int i = 0; i < m_param.actions.Count; i++)
                {
                    m_param.actions[i].Start(target, ignoreTypes);
                }
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (m_param != null && m_param.actions != null && m_param.actions.Count > 0)
            {
                for (int i = 0; i < m_param.actions.Count; i++)
                {
                    m_param.actions[i].Revert();
                }
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (m_param != null && m_param.actions != null && m_param.actions.Count > 0)
            {
                for (int i = 0; i < m_param.actions.Count; i++)
                {
                    m_param.actions[i].Complete();
                }
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (m_param != null && m_param.actions != null && m_param.actions.Count > 0)
            {
                for (int i = 0; i < m_param.actions.Count; i++)
                {
                    m_param.actions[i].Update();
                }
            }
            base.Update();
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> types = null;
            // The result is null when there is no Param or no action list, and an empty list for
            // an empty one. Otherwise types keep first-seen order without duplicates; for example,
            // children reporting [Fade] and [Visibility, Fade] give [Fade, Visibility].
            if (m_param != null)
            {
                if (m_param.actions != null)
                {
                    types = new List<ActionEffectType>();
                    for (int i =0;i<m_param.actions.Count;i++)
                    {
                        var typesTmp = m_param.actions[i].GetActionEffectTypes();

                        if (typesTmp != null)
                        {
                            for (int j = 0; j < typesTmp.Count; j++)
                            {
                                if (!types.Contains(typesTmp[j]))
                                {
                                    types.Add(typesTmp[j]);
                                }
                            }
                        }
                    }
                }
            }
            return types;
        }
    }
}
