/*
 * Queues command bodies as work items on a lazily created singleton queue, and hands each command
 * to the OnDealCallback subscribers when its work item runs. Every CommandWork created here is
 * given the manager's own callback holder instead of a snapshot of the current handlers. The toast
 * and dialog helpers only build a CommandBody with a fixed CommandType and a string parameter.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using PriviZo.UndoRedo;

namespace SylaTec
{
    public class CommandQueueManager : WorkQueue
    {
        private readonly WeakAction<CommandBody> _onDealCallback = new WeakAction<CommandBody>();
        private static readonly object Locker = new object();
        private static CommandQueueManager _instance;

        public static CommandQueueManager Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test inside the lock stops two threads that both saw null
                // from each creating one.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CommandQueueManager();
                        }
                    }
                }
                return _instance;
            }
        }
        public event System.Action<CommandBody> OnDealCallback
        {
            add
            {
                _onDealCallback.Add(value);
            }
            remove
            {
                _onDealCallback.Remove(value);
            }
        }

        public void CreateWork(CommandBody body)
        {
            // The same holder goes into every work item, so the handlers that run are those
            // attached to it at the moment the work executes.
            var work = new CommandWork() { CommandBody = body, OnDealCallback = _onDealCallback };
            AddWork(work);
        }

        public void CreateShowToastWork(string toast)
        {
            CreateWork(new CommandBody() { Type = CommandType.ShowToast, Param = toast });
        }

        public void CreateShowDlgWork(string className)
        {
            CreateWork(new CommandBody() { Type = CommandType.ShowDlg, Param = className });
        }
    }
}
