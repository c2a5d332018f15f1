/*
 * Keeps, for each event key, an ordered list of listener delegates taking zero to four arguments,
 * and calls them when that key is dispatched. AddListener and Once both append through Add, and
 * Once also marks the delegate in a set shared by all keys. The RemoveListener forms take
 * delegates out by delegate equality. Dispatch walks a snapshot of the key's list and skips
 * listeners whose argument count differs from the dispatched count. A marked listener is unmarked
 * and removed from its list before it is called.
 */
using System;
using System.Collections.Generic;

namespace CEF
{
    /// <summary>
    /// IEventSystem over a list of delegates per event type. Dispatch calls, in the order they were added,
    /// the listeners that take as many arguments as were dispatched; a Once listener is dropped before it runs.
    /// </summary>
    internal class EventBus : IEventSystem
    {
        /// <summary>
        /// Keys are matched by the key object's own Equals and GetHashCode. A list stays in the
        /// dictionary after its last delegate is removed; only RemoveListener(eventType) drops the
        /// key itself.
        /// </summary>
        private readonly Dictionary<object, List<Delegate>> _listeners = new Dictionary<object, List<Delegate>>();
        /// <summary>
        /// Delegates to drop at their next matching dispatch. Because this is a set, marking an
        /// equal delegate a second time has no further effect.
        /// </summary>
        private readonly HashSet<Delegate> _once = new HashSet<Delegate>();

        public bool HasRegistered(object eventType, Delegate action)
        {
            List<Delegate> list;
            // An unknown key gives false, not an exception.
            return _listeners.TryGetValue(eventType, out list) && list.Contains(action);
        }

        public void Dispatch(object eventType, params object[] Params)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(eventType, out list))
            {
                return;
            }
            // The ToArray snapshot lets listeners add or remove listeners while this loop runs. A
            // listener removed by an earlier one in the same pass still runs now, and one added
            // during the pass first runs on the next dispatch.
            foreach (Delegate action in list.ToArray())
            {
                // Only the count is compared, not the types. For example, Dispatch(key, 5) reaches
                // both Action<int> and Action<string>, and DynamicInvoke then rejects the string
                // listener with an exception.
                if (action.Method.GetParameters().Length != Params.Length)
                {
                    continue;
                }
                // Unmarking and removing come before the call. A once listener that throws, or
                // that dispatches the same key again from inside, is therefore not called a second
                // time. Remove takes out the first equal entry in the list.
                if (_once.Remove(action))
                {
                    Remove(eventType, action);
                }
                try
                {
                    action.DynamicInvoke(Params);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // Rethrows the listener's own exception with its original stack instead of the
                    // reflection wrapper. Listeners later in the snapshot are not called for this
                    // dispatch.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        public void Once(object eventType, Action action) { AddOnce(eventType, action); }
        public void Once<T>(object eventType, Action<T> action) { AddOnce(eventType, action); }
        public void Once<T1, T2>(object eventType, Action<T1, T2> action) { AddOnce(eventType, action); }
        public void Once<T1, T2, T3>(object eventType, Action<T1, T2, T3> action) { AddOnce(eventType, action); }
        public void Once<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action) { AddOnce(eventType, action); }

        public void AddListener(object eventType, Action action) { Add(eventType, action); }
        public void AddListener<T>(object eventType, Action<T> action) { Add(eventType, action); }
        public void AddListener<T1, T2>(object eventType, Action<T1, T2> action) { Add(eventType, action); }
        public void AddListener<T1, T2, T3>(object eventType, Action<T1, T2, T3> action) { Add(eventType, action); }
        public void AddListener<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action) { Add(eventType, action); }

        public void RemoveListener(object eventType)
        {
            _listeners.Remove(eventType);
        }

        public void RemoveListener(object eventType, Action action) { Remove(eventType, action); }
        public void RemoveListener<T>(object eventType, Action<T> action) { Remove(eventType, action); }
        public void RemoveListener<T1, T2>(object eventType, Action<T1, T2> action) { Remove(eventType, action); }
        public void RemoveListener<T1, T2, T3>(object eventType, Action<T1, T2, T3> action) { Remove(eventType, action); }
        public void RemoveListener<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action) { Remove(eventType, action); }

        private void Add(object eventType, Delegate action)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(eventType, out list))
            {
                // The list is created on first use and the same instance is stored and filled.
                _listeners[eventType] = list = new List<Delegate>();
            }
            // Duplicates are allowed. The same delegate added twice runs twice per dispatch and
            // needs two removals.
            list.Add(action);
        }

        private void AddOnce(object eventType, Delegate action)
        {
            Add(eventType, action);
            // The mark belongs to the delegate value, not to a list entry or a key.
            _once.Add(action);
        }

        // A delegate equal to the one added (same target and method) removes it.
        private void Remove(object eventType, Delegate action)
        {
            List<Delegate> list;
            if (_listeners.TryGetValue(eventType, out list))
            {
                list.Remove(action);
            }
        }
    }
}
