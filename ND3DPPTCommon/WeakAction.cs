/*
 * Typed front ends over WeakDelegateList for listeners with zero to three arguments. Each class
 * narrows Add and Remove to the matching Action type and Invoke to its argument list, then hands
 * the delegate or the arguments to the base's AddDelegate, RemoveDelegate and InvokeAll. All rules
 * on storing, removing and calling listeners therefore live in the base class, and the typed
 * signatures keep an event's listeners and its invocations in agreement at compile time.
 */
using System;

namespace ND3DPPTCommon
{
    /// <summary>
    /// An Action event (no to three arguments) whose listeners are held weakly.
    /// </summary>
    public class WeakAction : WeakDelegateList
    {
        /// <summary>
        /// The delegate goes on unchanged, so RemoveDelegate alone decides what counts as the same
        /// listener for Remove.
        /// </summary>
        public void Add(Action action)
        {
            AddDelegate(action);
        }

        public void Remove(Action action)
        {
            RemoveDelegate(action);
        }

        public void Invoke()
        {
            InvokeAll();
        }
    }

    public class WeakAction<T1> : WeakDelegateList
    {
        public void Add(Action<T1> action)
        {
            AddDelegate(action);
        }

        public void Remove(Action<T1> action)
        {
            RemoveDelegate(action);
        }

        public void Invoke(T1 arg1)
        {
            InvokeAll(arg1);
        }
    }

    public class WeakAction<T1, T2> : WeakDelegateList
    {
        public void Add(Action<T1, T2> action)
        {
            AddDelegate(action);
        }

        public void Remove(Action<T1, T2> action)
        {
            RemoveDelegate(action);
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            InvokeAll(arg1, arg2);
        }
    }

    public class WeakAction<T1, T2, T3> : WeakDelegateList
    {
        public void Add(Action<T1, T2, T3> action)
        {
            AddDelegate(action);
        }

        public void Remove(Action<T1, T2, T3> action)
        {
            RemoveDelegate(action);
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            InvokeAll(arg1, arg2, arg3);
        }
    }
}
