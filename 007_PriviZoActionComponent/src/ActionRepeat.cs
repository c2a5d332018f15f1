/*
 * Runs one wrapped action a set number of times, or without end when the count is negative. Start
 * launches the wrapped action. Each Update drives it and, once it has stopped, either restarts it
 * on the same target with the same ignore types or completes the repeat. Revert, Complete and the
 * effect types are all delegated to the wrapped action.
 */
using DG.Tweening;

using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 重复动作 
    /// </summary>
    internal class ActionRepeat : ActionBase
    {
        public static ActionRepeat Create(ActionBase actionRepeated, int times)
        {
            ActionRepeat p = new ActionRepeat();
            Param param = p.Parameter as Param;
            param.actionRepeated = actionRepeated;
            // Zero is treated as one run, so Create(a, 0) behaves like Create(a, 1); negative
            // values are stored as given.
            times = (times == 0) ? 1 : times;
            param.times = times;
            return p;
        }

        /// <summary>
        /// Number of runs begun in the current cycle; Prepare sets it to 1 to count the first run
        /// made by Start.
        /// </summary>
        int currTimes = 0;

        Param m_param = null;
        public class Param : ParamBase
        {
            /// <summary>
            /// 重复执行动作
            /// </summary>
            public ActionBase actionRepeated = null;
            /// <summary>
            /// 重复次数<0一直重复
            /// </summary>
            public int times = 0;
        }

        public ActionRepeat() : base() { }

        public ActionRepeat(ActionRepeat rhs)
        {
            Parameter = new Param();
            Parameter = rhs.Parameter.Clone() as Param;
        }

        public ActionBase RepeatedAction
        {
            set
            {
                // The setter does nothing unless Parameter holds this class's Param.
                if (Parameter is Param)
                {
                    (Parameter as Param).actionRepeated = value;
                }
            }
            get
            {
                return (Parameter as Param).actionRepeated;
            }
        }

        internal override void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Prepare(target, ignoreTypes);
            m_param = Parameter as Param;
            currTimes = 1;
        }

        internal override void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            base.Start(target, ignoreTypes);
            if (target != null&&m_param != null&&m_param.actionRepeated!=null)
            {
                m_param.actionRepeated.Start(target, ignoreTypes);
            }
            else
            {
                ActionCompeleted();
            }
        }

        internal override void Revert()
        {
            if (m_param != null && m_param.actionRepeated != null)
            {
                m_param.actionRepeated.Revert();
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (m_param != null && m_param.actionRepeated != null)
            {
                m_param.actionRepeated.Complete();
            }
            base.Complete();
        }

        internal override void Update()
        {
            if (IsRunning)
            {
                base.Update();
                if (m_param != null && m_param.actionRepeated != null)
                {
                    m_param.actionRepeated.Update();
                    if (!m_param.actionRepeated.IsRunning)
                    {
                        // Example with times 3: the first run ends with currTimes 1, so 3 > 1
                        // restarts it (currTimes 2). Then 3 > 2 restarts it again (currTimes 3).
                        // Then 3 > 3 fails, so the repeat completes after three runs.
                        if (m_param.times < 0 || m_param.times > currTimes)
                        {
                            currTimes++;
                            m_param.actionRepeated.Start(this.Target, IgnoreTypes);
                        }
                        else
                        {
                            ActionCompeleted();
                        }
                    }
                }
                else
                {
                    ActionCompeleted();
                }
            }
        }

        public override List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> types = null;
            if (m_param != null)
            {
               if(m_param.actionRepeated!=null)
                {
                    // Returns the wrapped action's own list object rather than a copy, or null
                    // when there is no wrapped action.
                    types = m_param.actionRepeated.GetActionEffectTypes();
                }
            }
            return types;
        }
    }
}
