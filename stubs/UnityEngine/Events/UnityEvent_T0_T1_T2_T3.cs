// Stands in for Unity's UnityEngine.Events.UnityEvent<T0, T1, T2, T3>: listeners added at run time, called in order by Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (UnityAction<T0, T1, T2, T3> call in GetCalls())
            {
                call(arg0, arg1, arg2, arg3);
            }
        }
    }
}
