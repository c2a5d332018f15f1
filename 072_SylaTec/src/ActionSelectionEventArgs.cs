/*
 * Carries the actions that an ActionSelection event concerns: the added or removed actions for
 * select and deselect, and null for clear, because Actions defaults to null.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;

namespace SylaTec
{
    /// <summary>
    /// 动作选择事件参数
    /// </summary>
    public class ActionSelectionEventArgs : EventArgs
    {
        /// <summary>
        /// 动作
        /// </summary>
        public List<ActionData> Actions
        {
            get
            {
                return actions;
            }
            set
            {
                actions = value;
            }
        }

        /// <summary>
        /// 动作
        /// </summary>
        private List<ActionData> actions = null;

    }
}
