using System;
using System.Threading;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// A worker thread named by its id: Run starts it and it runs Main once, in the background (it
    /// does not keep the program alive).
    /// </summary>
    public abstract class BaseThread
    {
        private readonly string _threadID;
        private Thread _thread;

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

        protected abstract void Main();
    }
}
