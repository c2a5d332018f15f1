// Stands in for Unity's UnityEngine.Events.UnityEventBase: the runtime listener list that every UnityEvent keeps.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> calls = new List<Delegate>();
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            calls.RemoveAll(c => c.Equals(call));
        }

        internal void AddPersistentCall(PersistentCall call)
        {
            m_PersistentCalls.Add(call);
        }

        /// <summary>The listeners as they stand when an Invoke starts (a listener may add or remove others): the persistent calls first.</summary>
        protected Delegate[] GetCalls()
        {
            List<Delegate> all = new List<Delegate>();
            foreach (PersistentCall call in m_PersistentCalls)
            {
                Delegate listener = call.ToDelegate(GetType());
                if (listener != null)
                {
                    all.Add(listener);
                }
            }
            all.AddRange(calls);
            return all.ToArray();
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }
    }
}
