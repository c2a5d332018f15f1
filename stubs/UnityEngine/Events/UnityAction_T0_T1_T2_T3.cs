// Stands in for Unity's UnityEngine.Events.UnityAction<T0, T1, T2, T3>: a callback delegate for UnityEvent listeners.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);
}
