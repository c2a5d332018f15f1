/*
 * Runs MessageCommands one at a time in arrival order; the execute type decides whether a new
 * arrival cancels the one running. Each enqueued command gets OnNext added to its completion
 * callback, so finishing a command dequeues and invokes the next. SetEnable(false) stops
 * dequeuing, and SetEnable(true) restarts it when nothing is current. A string-key lock makes the
 * queue drop enqueues that do not present the same key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
namespace MessageCommandFrame
{
    public class CommandQueue
    {
        private MessageCommand _currentCommand;
        public MessageCommand CurrentCommand
        {
            get
            {
                return _currentCommand;
            }
        }
        /// <summary>
        /// Intelligent is the default: a new command cancels the running one only when that one is
        /// Interruptable.
        /// </summary>
        private CommandExecuteType executeType = CommandExecuteType.Intelligent;
        private Queue<MessageCommand> _commandQueue = new Queue<MessageCommand>();
        private bool _isRunning = true;

        /// <summary>
        /// Empty means unlocked; only one key is held at a time.
        /// </summary>
        private string _lockKey = string.Empty;



        /// <summary>
        /// 指令執行類型
        /// </summary>
        /// <param name="commandExecuteType"></param>
        public void SetExecuteType(CommandExecuteType commandExecuteType)
        {
            executeType = commandExecuteType;
        }


        /// <summary>
        /// Enable This Command Queue
        /// </summary>
        /// <param name="enable"></param>
        public void SetEnable(bool enable)
        {
            _isRunning = enable;
            if (enable && _currentCommand == null)
            {
                OnNext();
            }
        }

        /// <summary>
        /// Lock Command Queue until unlock
        /// </summary>
        /// <param name="key"></param>
        public void Lock(string key)
        {
            // The first key wins. Locking again while locked, with any key, does nothing, and
            // UnLock needs that exact key.
            if(string.IsNullOrEmpty(_lockKey))
            {
                _lockKey = key;
            }
        }

        /// <summary>
        /// Unlock Command Queue
        /// </summary>
        /// <param name="key"></param>
        public void UnLock(string key)
        {
            if(_lockKey == key)
            {
                _lockKey = string.Empty;
            }   
        }

        /// <summary>
        /// Execute current command and add command to comamnd queue
        /// </summary>
        /// <param name="command">Message Command</param>
        public void CommandEnqueue(MessageCommand command,string key = "")
        {
            // While locked, a command without the matching key is discarded, not deferred.
            if (!string.IsNullOrEmpty(_lockKey))
            {
                if(key != _lockKey)
                {
                    return;
                }
            }
            if (command == null || command.ActionCount < 0)
            {
                return;
            }
            else
            {
                _commandQueue.Enqueue(command);
                // OnNext is attached on every enqueue. Completion passes the finished command,
                // which lets OnNext clear it as current.
                command.OnCommandComplete += OnNext;
                // OrderedList matches neither branch, so the command just waits in the queue.
                // Example: with A running and B enqueued under Interruption, A is cancelled, then
                // B is dequeued and invoked at once.
                if (_currentCommand == null || executeType == CommandExecuteType.Interruption)
                {
                    if (_currentCommand != null)
                    {
                        _currentCommand.Cancel();
                    }
                    OnNext();
                }
                else if (_currentCommand != null && executeType == CommandExecuteType.Intelligent)
                {
                    if(_currentCommand.Interruptable)
                    {
                        _currentCommand.Cancel();
                        OnNext();
                    }
                }
            }
        }

        private void OnNext(MessageCommand lastCommand = null)
        {
            // Only the command that is current may clear itself, so a late completion from a
            // command already replaced does not drop the running one.
            if (lastCommand != null && lastCommand == _currentCommand)
            {
                _currentCommand = null;
            }
            // When the queue is disabled or empty, _currentCommand is left as it is. After the
            // last command completes it is null, which lets SetEnable or the next enqueue restart
            // the chain.
            if(_isRunning && _commandQueue.Count > 0)
            {
                _currentCommand = _commandQueue.Dequeue();
                if (_currentCommand != null)
                {
                    _currentCommand.Invoke();
                }
                else
                {
                    OnNext();
                }
            }                           
        }
    }
}
