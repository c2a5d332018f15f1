/*
 * Contract for an event bus keyed by any object. Dispatch sends an event with a loose argument
 * array, while AddListener, Once and RemoveListener take typed handlers of zero to four arguments,
 * so a handler's argument types must match what is dispatched under that key.
 */
using System;

namespace CEF
{
    internal interface IEventSystem
    {
        void Dispatch(object eventType, params object[] Params);
        void Once(object eventType, Action action);
        void Once<T>(object eventType, Action<T> action);
        void Once<T1, T2>(object eventType, Action<T1, T2> action);
        void Once<T1, T2, T3>(object eventType, Action<T1, T2, T3> action);
        void Once<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action);

        void AddListener(object eventType, Action action);
        void AddListener<T>(object eventType, Action<T> action);
        void AddListener<T1, T2>(object eventType, Action<T1, T2> action);
        void AddListener<T1, T2, T3>(object eventType, Action<T1, T2, T3> action);
        void AddListener<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action);

        /// <summary>
        /// Takes only the key, unlike the other overloads, which name the handler to remove.
        /// </summary>
        void RemoveListener(object eventType);
        void RemoveListener(object eventType, Action action);
        void RemoveListener<T>(object eventType, Action<T> action);
        void RemoveListener<T1, T2>(object eventType, Action<T1, T2> action);
        void RemoveListener<T1, T2, T3>(object eventType, Action<T1, T2, T3> action);
        void RemoveListener<T1, T2, T3, T4>(object eventType, Action<T1, T2, T3, T4> action);
    }
}
