// Stands in for Unity's UnityEngine.Events.UnityEvent<T0, T1, T2>: listeners added at run time, called in order by Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in GetCalls())
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}
