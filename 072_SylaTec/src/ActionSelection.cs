/*
 * Holds the currently selected actions in one shared list and reports changes through four events.
 * Select and Deselect take one action or a list and change the list under a lock, skipping nulls,
 * duplicates and actions that are absent. After the lock is released, they raise OnActionSelect or
 * OnActionDeselect with only the actions actually added or removed. Clear empties the list and
 * always raises OnActionClear, while Click changes nothing and only raises OnActionClick. The
 * class is marked with Singleton = true, and ActionHelper resolves it from the container to read
 * the selection.
 */
using Autofac;
using ND3DPPTCommon;
using System;
using System.Collections.Generic;

namespace SylaTec
{
    /// <summary>
    /// 激活对象
    /// </summary>
    [Register(Singleton = true)]
    public class ActionSelection
    {
        /// <summary>
        /// 动作鼠标点击事件
        /// </summary>
        public event EventHandler OnActionClick
        {
            // The event has no delegate field of its own; add and remove forward to the
            // onActionClick WeakEvent, which Click raises.
            add
            {
                onActionClick.Add(value);
            }
            remove
            {
                onActionClick.Remove(value);
            }
        }

        /// <summary>
        /// 激活动作选中事件
        /// </summary>
        public event EventHandler<ActionSelectionEventArgs> OnActionSelect
        {
            // Subscribers are kept in onActionSelect and receive only the actions newly added by a
            // Select call.
            add
            {
                onActionSelect.Add(value);
            }
            remove
            {
                onActionSelect.Remove(value);
            }
        }

        /// <summary>
        /// 动作取消激活事件
        /// </summary>
        public event EventHandler<ActionSelectionEventArgs> OnActionDeselect
        {
            // Subscribers are kept in onActionDeselect and receive only the actions actually
            // removed by a Deselect call.
            add
            {
                onActionDeselect.Add(value);
            }
            remove
            {
                onActionDeselect.Remove(value);
            }
        }

        /// <summary>
        /// 动作清空事件
        /// </summary>
        public event EventHandler<ActionSelectionEventArgs> OnActionClear
        {
            add
            {
                if (onActionClear != null)
                    onActionClear.Add(value);
            }
            remove
            {
                if (onActionClear != null)
                    onActionClear.Remove(value);
            }
        }


        /// <summary>
        /// The selection itself. GetSelectActions hands this list out directly, so callers such as
        /// ActionHelper read and can modify it outside the lock used here.
        /// </summary>
        List<PriviZo.ActionComponent.ActionData> listActions = new List<PriviZo.ActionComponent.ActionData>();

        /// <summary>
        /// 鼠标点击动作时激活事件
        /// </summary>
        private WeakEvent<EventHandler> onActionClick = new WeakEvent<EventHandler>();

        /// <summary>
        /// 动作激活事件
        /// </summary>
        private WeakEvent<EventHandler<ActionSelectionEventArgs>> onActionSelect = new WeakEvent<EventHandler<ActionSelectionEventArgs>>();

        /// <summary>
        /// 动作取消激活事件
        /// </summary>
        private WeakEvent<EventHandler<ActionSelectionEventArgs>> onActionDeselect = new WeakEvent<EventHandler<ActionSelectionEventArgs>>();

        /// <summary>
        /// 选择的所有动作解除
        /// </summary>
        private WeakEvent<EventHandler<ActionSelectionEventArgs>> onActionClear = new WeakEvent<EventHandler<ActionSelectionEventArgs>>();

        /// <summary>
        /// 对动作进行激活
        /// </summary>
        /// <param name="action">动作</param>
        public void Select(PriviZo.ActionComponent.ActionData action)
        {
            if (action != null)
            {
                // A single action is wrapped in a list so that the duplicate check and the event
                // of the list overload apply. A null action raises nothing.
                List<PriviZo.ActionComponent.ActionData> actions = new List<PriviZo.ActionComponent.ActionData>();
                actions.Add(action);
                Select(actions);
            }
        }

        /// <summary>
        /// 对动作列表进行激活
        /// </summary>
        /// <param name="actions">动作列表</param>
        public void Select(List<PriviZo.ActionComponent.ActionData> actions)
        {
            // A null or empty list raises no event.
            if (actions != null && actions.Count > 0)
            {
                List<PriviZo.ActionComponent.ActionData> addedActions = new List<PriviZo.ActionComponent.ActionData>();
                // The Contains check makes the selection behave as a set: an action that is
                // already selected, or repeated in the input, is added once. Example: with [A]
                // selected, Select([A, B, B]) adds only B, and the event carries [B].
                lock (listActions)
                {
                    for (int i = 0; i < actions.Count; i++)
                    {
                        PriviZo.ActionComponent.ActionData actionData = actions[i];
                        if (actionData != null && !listActions.Contains(actionData))
                        {
                            listActions.Add(actionData);
                            addedActions.Add(actionData);
                        }
                    }
                }
                //处理逻辑完成后放在lock外部，去掉死锁 预览PPT报错
                if (addedActions.Count > 0)
                {
                    //触发事件
                    InvokeActionSelect(addedActions);
                }
            }
        }

        /// <summary>
        /// 对动作进行取消激活
        /// </summary>
        /// <param name="action">动作</param>
        public void Deselect(PriviZo.ActionComponent.ActionData action)
        {
            if (action != null)
            {
                List<PriviZo.ActionComponent.ActionData> actions = new List<PriviZo.ActionComponent.ActionData>();
                actions.Add(action);
                Deselect(actions);
            }
        }

        /// <summary>
        /// 对动作列表进行取消激活
        /// </summary>
        /// <param name="actions">动作列表</param>
        public void Deselect(List<PriviZo.ActionComponent.ActionData> actions)
        {
            if (actions != null && actions.Count > 0)
            {
                List<PriviZo.ActionComponent.ActionData> removedActions = new List<PriviZo.ActionComponent.ActionData>();
                lock (listActions)
                {
                    // Walks the input from the end, so the removed list and the event arguments
                    // come out in reverse input order. Example: Deselect([A, B]) with both
                    // selected raises OnActionDeselect with [B, A]; actions that are not selected
                    // are skipped.
                    for (int i = actions.Count - 1; i >= 0; i--)
                    {
                        PriviZo.ActionComponent.ActionData actionData = actions[i];
                        if (actionData != null && listActions.Contains(actionData))
                        {
                            listActions.Remove(actionData);
                            removedActions.Add(actionData);
                        }
                    }
                }
                //处理逻辑完成后放在lock外部，去掉死锁 预览PPT报错
                if (removedActions.Count > 0)
                {
                    //触发事件
                    InvokeActionDeselect(removedActions);
                }
            }
        }

        /// <summary>
        /// 清空激活的所有动作
        /// </summary>
        public void Clear()
        {
            // Clear raises OnActionClear even when the list was already empty, while Select and
            // Deselect stay silent when nothing changes.
            if (listActions != null)
            {
                lock (listActions)
                {
                    listActions.Clear();
                }
                // The event is raised after the lock is released, as with the select and deselect
                // events.
                InvokeActionClear();
            }
        }

        /// <summary>
        /// 获取所有选择的动作
        /// </summary>
        /// <returns>所有选择的动作</returns>
        public List<PriviZo.ActionComponent.ActionData> GetSelectActions()
        {
            // Returns the field itself, without locking or copying it.
            return listActions;
        }

        /// <summary>
        /// 鼠标点击动作时触发事件
        /// </summary>
        public void Click()
        {
            // Click does not touch the selection; it only notifies OnActionClick subscribers.
            EventArgs args = new EventArgs();
            onActionClick.Raise(this, args);
        }

        /// <summary>
        /// 动作激活事件
        /// </summary>
        /// <param name="actions">动作</param>
        private void InvokeActionSelect(List<PriviZo.ActionComponent.ActionData> actions)
        {
            if (actions != null && actions.Count > 0)
            {
                // The list built by Select becomes the event argument as it is, so handlers get
                // exactly the newly added actions.
                ActionSelectionEventArgs args = new ActionSelectionEventArgs();
                args.Actions = actions;
                onActionSelect.Raise(this, args);
            }
        }

        /// <summary>
        /// 动作取消激活事件
        /// </summary>
        /// <param name="actions">动作数据</param>
        private void InvokeActionDeselect(List<PriviZo.ActionComponent.ActionData> actions)
        {
            if (actions != null && actions.Count > 0)
            {
                // The list built by Deselect becomes the event argument as it is, so handlers get
                // exactly the removed actions, in reverse input order.
                ActionSelectionEventArgs args = new ActionSelectionEventArgs();
                args.Actions = actions;
                onActionDeselect.Raise(this, args);
            }
        }

        private void InvokeActionClear()
        {
            // The clear event's arguments leave Actions null, so handlers cannot learn from them
            // which actions were cleared.
            ActionSelectionEventArgs args = new ActionSelectionEventArgs();
            if (onActionClear != null)
                onActionClear.Raise(this, args);
        }
    }
}
