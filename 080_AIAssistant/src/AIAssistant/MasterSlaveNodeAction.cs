/*
 * Runs two actions side by side, with the master deciding how long they last. Both coroutines
 * start together, and when the master completes the slave is aborted and this action ends. A slave
 * that finishes first and implements ISlave is reset and restarted, so it loops until the master
 * is done; any other slave just stops. OnCancel ends the wait and aborts both.
 */
using System.Collections;
using CharacterComponent;
using MessageCommandFrame;
using Common;
using UniRx;

namespace AIAssistant
{
    public class MasterSlaveNodeAction : IActionCoroutine
    {
        IActionCoroutine masterNode;
        IActionCoroutine slaveNode;
        bool _isComplete = false;
        public MasterSlaveNodeAction(IActionCoroutine master, IActionCoroutine slave)
        {
            masterNode = master;
            slaveNode = slave;
        }

        /// <summary>
        /// Both subscriptions are started here and not kept, so they run to their own end; this
        /// loop only waits for _isComplete.
        /// </summary>
        public IEnumerator DoCoroutine()
        {
            Observable.FromCoroutine(masterNode.DoCoroutine).DoOnCompleted(OnMasterComplete).Subscribe();
            Observable.FromCoroutine(slaveNode.DoCoroutine).DoOnCompleted(OnSlaveComplete).Subscribe();
            while (true)
            {
                if (_isComplete)
                {
                    break;
                }
                yield return null;
            }

        }

        public void OnCancel()
        {
            _isComplete = true;
            masterNode.AbortAction(null);
            slaveNode.AbortAction(null);
        }
        public void BuildCommand(ref MessageCommand command)
        {

        }

        public void AbortAction(object param)
        {
            masterNode.AbortAction(null);
            slaveNode.AbortAction(null);
        }

        void OnMasterComplete()
        {
            _isComplete = true;
            //master command complete
            //abort slave command
            slaveNode.AbortAction(null);
        }
        void OnSlaveComplete()
        {
            // This check stops a slave that finishes after the master from starting another loop.
            if (!_isComplete)
            {
                //slave command complete, but master command not complete;
                //rebuild new slave command to play;
                var rebuild = slaveNode as ISlave;
                if (rebuild != null)
                {
                    rebuild.ResetForLSlaveLoop();
                    Observable.FromCoroutine(slaveNode.DoCoroutine).DoOnCompleted(OnSlaveComplete).Subscribe();
                }
            }
        }
    }
}
