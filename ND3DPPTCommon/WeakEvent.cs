using System;

namespace ND3DPPTCommon
{
    /// <summary>
    /// An event of handler type T (an EventHandler-like delegate: sender and event arguments) whose
    /// listeners are held weakly.
    /// </summary>
    public class WeakEvent<T> : WeakDelegateList where T : class
    {
        public void Add(T eventHandler)
        {
            AddDelegate(eventHandler as Delegate);
        }

        public void Remove(T eventHandler)
        {
            RemoveDelegate(eventHandler as Delegate);
        }

        public void Raise(object sender, EventArgs e)
        {
            InvokeAll(sender, e);
        }
    }
}
