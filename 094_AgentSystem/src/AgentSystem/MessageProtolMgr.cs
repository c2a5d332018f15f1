/*
 * Sends a connection's messages on a background thread. The constructor starts the thread.
 * AddMsgProtocol enqueues under l_lock. DoSendMsg dequeues and passes each message to
 * connection.SendOutMessage with the server flag, sleeping 1 ms whenever the queue empties.
 * CloseSender stops the loop.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

namespace AgentSystem
{
    class MessageProtolMgr
    {
        Thread ThreadSendMsg;
        private object l_lock = new object();    //进程锁objec
        private bool bServer = false;
        /// <summary>
        /// Checked before each message, so closing leaves any queued messages unsent.
        /// </summary>
        private bool bThreadOver = false;
        private Queue<MessageProtocol> msgQueue = new Queue<MessageProtocol>();
        private PlayerConnection connection;//所处的连接对象

        public MessageProtolMgr(bool bServer,PlayerConnection con)
        {
            this.bServer = bServer;
            connection = con;

            this.ThreadSendMsg = new Thread(DoSendMsg);
            ThreadSendMsg.Start();
        }

        public void AddMsgProtocol(MessageProtocol newMsg)
        {
            lock (l_lock)
            {
                msgQueue.Enqueue(newMsg);
            }
        }

        //从队列读取msgProtocol并通过连接发送出去
        public void DoSendMsg()
        {
            // Runs until CloseSender is called. Each dequeue happens under the same lock that
            // AddMsgProtocol uses.
            while (true)
            {
                if (bThreadOver)
                {
                    break;
                }

                while (msgQueue.Count > 0)
                {
                    if (bThreadOver)
                    {
                        return;
                    }

                    MessageProtocol tmpMsg2 = null;
                    lock (l_lock)
                    {
                        tmpMsg2 = msgQueue.Dequeue();
                    }

                    if (tmpMsg2 != null)
                    {
                        connection.SendOutMessage(bServer, tmpMsg2);
                    }
                    
                }
                //让线程睡眠在发送

                Thread.Sleep(1);
               
            }
        }

        public void CloseSender()
        {
            bThreadOver = true;
        }
    }
}
