using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ND3DPPTCommon
{
    /// <summary>
    /// The listeners of a weak event: each one's target is held only through a WeakReference, so
    /// subscribing never keeps a listener alive. A listener whose target has been collected is
    /// skipped and dropped; a listener that throws is logged and the others still run.
    /// </summary>
    public abstract class WeakDelegateList
    {
        private readonly List<KeyValuePair<WeakReference, MethodInfo>> _listeners = new List<KeyValuePair<WeakReference, MethodInfo>>();

        protected void AddDelegate(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (_listeners)
            {
                foreach (Delegate d in handler.GetInvocationList())
                {
                    _listeners.Add(new KeyValuePair<WeakReference, MethodInfo>(new WeakReference(d.Target), d.Method));
                }
            }
        }

        /// <summary>
        /// Removes the last added entry of the same target and method.
        /// </summary>
        protected void RemoveDelegate(Delegate handler)
        {
            if (handler == null)
            {
                return;
            }
            lock (_listeners)
            {
                for (int i = _listeners.Count - 1; i >= 0; i--)
                {
                    if (_listeners[i].Value == handler.Method && ReferenceEquals(_listeners[i].Key.Target, handler.Target))
                    {
                        _listeners.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        protected void InvokeAll(params object[] args)
        {
            KeyValuePair<WeakReference, MethodInfo>[] listeners;
            lock (_listeners)
            {
                _listeners.RemoveAll(l => !l.Value.IsStatic && !l.Key.IsAlive);
                listeners = _listeners.ToArray();
            }
            foreach (KeyValuePair<WeakReference, MethodInfo> listener in listeners)
            {
                object target = listener.Key.Target;
                if (target == null && !listener.Value.IsStatic)
                {
                    continue;
                }
                try
                {
                    listener.Value.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(string.Format("Invoke Delegate Error! Target is {0}, Method is {1}\r\n{2}",
                        target == null ? string.Empty : target.GetType().ToString(), listener.Value.Name, e.InnerException ?? e));
                }
            }
        }
    }
}
