/*
 * Collects named callbacks for each MessageCommand and runs them when that command completes. The
 * first registration for a command creates its task table and appends a completion handler to the
 * command. A later registration with the same name replaces the earlier callback, so each name
 * holds one callback. OnCommandComplete invokes the command's callbacks and then drops its table,
 * so a later registration starts a new table and hooks the command again.
 */
using System;
using System.Collections.Generic;
using MessageCommandFrame;
using UnityEngine;
using UnityEngine.Events;

namespace AIAssistant
{
    /// <summary>
    /// 命令结束时的任务合并
    /// </summary>
    public class CommandTaskMerger
    {
        /// <summary>
        /// 命令和任务列表
        /// </summary>
        private Dictionary<MessageCommand, Dictionary<string, Action>> _commandTasks = new Dictionary<MessageCommand, Dictionary<string, Action>>();

        /// <summary>
        /// The lock covers only the lazy creation of the instance.
        /// </summary>
        private static object _locker = new object();
        private static CommandTaskMerger _instance;
        public static CommandTaskMerger Instance
        {
            get
            {
                // Double-checked: the second test inside the lock stops two threads that both saw
                // null from creating two instances.
                if(_instance == null)
                {
                    lock(_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CommandTaskMerger();
                        }
                    }
                }
                return _instance;
            }
        }

        private CommandTaskMerger()
        {

        }

        /// <summary>
        /// 注册命令结束回调任务
        /// </summary>
        /// <param name="command"></param>
        /// <param name="actionName"></param>
        /// <param name="action"></param>
        public void DoCommandEndAction(MessageCommand command,string actionName,Action action)
        {
            // A null command, an empty name or a null action is ignored without notice.
            if(command!=null && !string.IsNullOrEmpty(actionName)&& action != null)
            {
                if(!_commandTasks.ContainsKey(command))
                {
                    Dictionary<string, Action> cmdTaskList = new Dictionary<string, Action>();
                    _commandTasks.Add(command, cmdTaskList);

                    //监听命令结束时回调
                    command.OnCommandComplete = (UnityAction<MessageCommand>)Delegate.Combine(command.OnCommandComplete, new UnityAction<MessageCommand>(cmd=> 
                    {
                        // The lambda ignores its argument and uses the captured command as the
                        // dictionary key.
                        OnCommandComplete(command);
                    }));
                }
                if (!_commandTasks[command].ContainsKey(actionName))
                {
                    _commandTasks[command].Add(actionName, action);
                }
                else
                {
                    _commandTasks[command][actionName] = action;
                }
            }

        }

        /// <summary>
        /// 某命令结束
        /// </summary>
        /// <param name="command"></param>
        private void OnCommandComplete(MessageCommand command)
        {
            if(_commandTasks.ContainsKey(command))
            {
                // Callbacks run in Dictionary enumeration order, which is not guaranteed to match
                // registration order. If one throws, the rest are skipped and the table is not
                // removed.
                foreach(var pair in _commandTasks[command])
                {
                    pair.Value.Invoke();
                }
                _commandTasks.Remove(command);
            }
        }

    }
}
