using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MessageCommandFrame
{
    /// <summary>
    /// Lazy singleton holding named CommandQueues, which are created on first enqueue.
    /// </summary>
    public class MessageCommandInvoker
    {
        private static MessageCommandInvoker _instance;
        private static object locker = new object();
        public static MessageCommandInvoker Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageCommandInvoker();
                        }
                    }
                }
                return _instance;
            }
        }

        private Dictionary<string, CommandQueue> _cmdQueue = new Dictionary<string, CommandQueue>();


        private MessageCommandInvoker()
        {
            Initialize();
        }

        private void Initialize()
        {
        }

        
        /// <summary>
        /// If the command is disabled can't excute any command
        /// </summary>
        /// <param name="queueName">command queue name</param>
        /// <param name="enable">enable</param>
        public void SetMessageQueueEnable(string queueName ,bool enable)
        {
            if (_cmdQueue.ContainsKey(queueName))
            {
                _cmdQueue[queueName].SetEnable(enable);
            }
        }


        /// <summary>
        /// CommandExecuteType
        /// Interruption: interrupt all command in queue if run new command
        /// OrderedList: execlude all comand in queue.Execute all commnad by order.
        /// Intelligent: If running command Interruptable is true ,others commnad after execluded if exist
        /// </summary>
        /// <param name="queueName">queue name</param>
        /// <param name="type">command executetype</param>
        public void SetMessageQueueExecutiveType(string queueName,CommandExecuteType type)
        {
            if (_cmdQueue.ContainsKey(queueName))
            {
                _cmdQueue[queueName].SetExecuteType(type);
            }
        }


        /// <summary>
        /// Lock command queue. That means other coomand are not executable before you unlock this command queue.
        /// </summary>
        /// <param name="queueName">queue name</param>
        /// <param name="lockStr">lock key use to unlcok.</param>
        public void LockQueue(string queueName , string lockStr)
        {
            if (_cmdQueue.ContainsKey(queueName))
            {
                _cmdQueue[queueName].Lock(lockStr);
            }
        }

        /// <summary>
        /// Unlock command queue. that means command queue continue execute 
        /// </summary>
        /// <param name="queueName">queue name</param>
        /// <param name="lockStr">lock key use to unlock</param>
        public void UnLockQueue(string queueName,string lockStr)
        {
            if (_cmdQueue.ContainsKey(queueName))
            {
                _cmdQueue[queueName].UnLock(lockStr);
            }
        }
    
        /// <summary>
        /// Enque command invoker
        /// </summary>
        /// <param name="command">message command</param>
        public void CommandEnqueue(MessageCommand command,string lockStr = "")
        {
            if (!string.IsNullOrEmpty(command.QueueName))
            {
                CommandQueue queue = GetCommandQueue(command.QueueName);
                queue.CommandEnqueue(command, lockStr);
            }
        }

        /// <summary>
        /// Get special command queue
        /// </summary>
        /// <param name="queueName">queue name</param>
        /// <returns></returns>
        public CommandQueue GetCommandQueue(string queueName)
        {
            if (_cmdQueue.ContainsKey(queueName))
            {
                return _cmdQueue[queueName];
            }
            else
            {
                CommandQueue queue = new CommandQueue();
                _cmdQueue.Add(queueName,queue);
                return queue;
            }
        }

        /// <summary>
        /// Returns null when the queue does not exist or is idle.
        /// </summary>
        public MessageCommand GetCurrentCommnad(string queueName)
        {
            MessageCommand cmd = null;
            CommandQueue queue = null;

            if(_cmdQueue != null){
            	foreach (KeyValuePair<string, CommandQueue> cmdQ in _cmdQueue)
	            {
	                if (cmdQ.Key == queueName)
	                {
	                    queue = _cmdQueue[queueName];
	                    break;
	                }
	            }
	            if (queue != null)
	            {
	                cmd = queue.CurrentCommand;
	            }           	
            }
            return cmd;
        }
    }
}
