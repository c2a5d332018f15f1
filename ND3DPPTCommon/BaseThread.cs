using System;
using System.Threading;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// A worker thread named by its id: Run starts it and it runs Main once, in the background (it
    /// does not keep the program alive). Abort asks it to end: CheckExit then answers true, and a
    /// sleep or wait of the thread is interrupted.
    /// </summary>
    public abstract class BaseThread
    {
        private readonly string _threadID;
        private Thread _thread;
        private volatile bool _exit;

        protected BaseThread(string threadID)
        {
            _threadID = threadID;
        }

        public void Run()
        {
            _thread = new Thread(Execute);
            _thread.Name = _threadID;
            _thread.IsBackground = true;
            _thread.Start();
        }

        public bool IsRunning()
        {
            return _thread != null && _thread.IsAlive;
        }

        public void Abort()
        {
            _exit = true;
            if (_thread != null)
            {
                _thread.Interrupt();
            }
        }

        protected virtual bool CheckExit()
        {
            return _exit;
        }

        private void Execute()
        {
            try
            {
                Main();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected virtual void Main()
        {
        }
    }
}
