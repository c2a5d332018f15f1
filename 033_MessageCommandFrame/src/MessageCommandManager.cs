/*
 * Entry point for running a single message as a command, and home of the hooks the framework calls
 * out to. BuildAndRunCommand parses the JSON through CommandManager and converts it with
 * ParseMessageCommandExternal. It then enqueues the result on its queue through
 * MessageCommandInvoker and may cancel the previous command it started. The other methods lock,
 * unlock, cancel, or abort actions on a queue's current command, looked up by queue name.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
namespace MessageCommandFrame
{
    /// <summary>
    /// Sets how a CommandQueue treats a new command while one is running: Interruption cancels the
    /// running one, OrderedList makes the new one wait, and Intelligent cancels only an
    /// Interruptable running command.
    /// </summary>
    public enum CommandExecuteType
    {
        Interruption,
        OrderedList,
        Intelligent
    }
    public class MessageCommandManager
    {
        private static MessageCommandManager _instance;
        private static object locker = new object();
        public static MessageCommandManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageCommandManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public delegate void PreBuild(MessageCommand command);
        /// <summary>
        /// The handler fills the map with action type names as keys, each mapped to the type names
        /// that must run after it; CommandUtility.GetOrderedTask applies it.
        /// </summary>
        public delegate void GetActionOrderSetting(ref Dictionary<string, List<string>> order);
        public GetActionOrderSetting GetActionOrderExternal;
        /// <summary>
        /// Called with each command at the start of its Build.
        /// </summary>
        public PreBuild PreBuildExternal;

        public delegate void ParseMessageCommand(ref MessageCommand command, Command message);
        /// <summary>
        /// Adds actions to the new command for a parsed message; it is passed by ref, so the
        /// handler can replace the instance.
        /// </summary>
        public ParseMessageCommand ParseMessageCommandExternal;
        /// <summary>
        /// The command started by the previous BuildAndRunCommand call, whichever queue it went to.
        /// </summary>
        private MessageCommand _lastMsgCmd;
        private MessageCommandManager()
        {
        }

        public void BuildAndRunCommand(string message,string tag = "", UnityAction<MessageCommand> onCommandStart = null, UnityAction<MessageCommand> OnCommandComplete = null)
        {
            CommandManager.Instance.OnRecieveCommand.Invoke(message);
            Command command = CommandManager.Instance.CurrentCommand;

            MessageCommand msgCommand = MessageCommandConverter.GetMessageCommand(command,tag);
            if (OnCommandComplete != null)
            {
                msgCommand.OnCommandComplete += OnCommandComplete;
            }
            if (onCommandStart != null)
            {
                msgCommand.OnCommandStart += onCommandStart;
            }
            MessageCommandInvoker.Instance.CommandEnqueue(msgCommand);
            // Whether the previous command is cancelled depends on the new command's Interruptable
            // flag, not the old one's. The previous command may be in another queue, and Cancel
            // has no effect on it if it has already completed.
            if(msgCommand!= null && msgCommand.Interruptable)
            {
                if(_lastMsgCmd != null)
                {
                    _lastMsgCmd.Cancel();
                }
            }
            _lastMsgCmd = msgCommand; 
        }

        /// <summary>
        /// Lock Message Command in specefie queue
        /// </summary>
        /// <param name="queueName"></param>
        /// <param name="block"></param>
        /// <param name="key"></param>
        public void LockCommandInvoker(string queueName,bool block,string key)
        {
            // true locks the queue with key; false unlocks it only when key matches the held one.
            // Unknown queue names are ignored.
            if (block)
            {
                MessageCommandInvoker.Instance.LockQueue(queueName, key);
            }
            else
            {
                MessageCommandInvoker.Instance.UnLockQueue(queueName, key);
            }
        }

        /// <summary>
        /// Cancel current comamnd
        /// </summary>
        /// <param name="queueName">Queue Name</param>
        public void CancelCurrentCommand(string queueName = "default")
        {
            // Defaults to "default", the QueueName every MessageCommand starts with.
            MessageCommand msgCommand = MessageCommandInvoker.Instance.GetCurrentCommnad(queueName);
            if (msgCommand != null)
            {
                msgCommand.Cancel();
            }
        }
        /// <summary>
        /// Abort IAction
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void AbortActionInCurrentCommand<T>(string queueName = "default",object param = null) where T : IAction
        {
            MessageCommand msgCommand = MessageCommandInvoker.Instance.GetCurrentCommnad(queueName);
            if(msgCommand != null)
            {
                T target = default(T);
                // ContainsAction returns the first action whose type name matches T, so only that
                // one is aborted even if the command holds several.
                if(msgCommand.ContainsAction<T>(out target))
                {
                    target.AbortAction(param);
                }
            }
        }

        public void AbortActionCorotineInCurrentCommand<T>(string queueName = "default", object param = null) where T : IActionCoroutine
        {
            MessageCommand msgCommand = MessageCommandInvoker.Instance.GetCurrentCommnad(queueName);
            if (msgCommand != null)
            {
                T target = default(T);
                // The same first-match lookup as AbortActionInCurrentCommand, applied to coroutine
                // action types.
                if (msgCommand.ContainsAction<T>(out target))
                {
                    target.AbortAction(param);
                }
            }
        }
    }
}
