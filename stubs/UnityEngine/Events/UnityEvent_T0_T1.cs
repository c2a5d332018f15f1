// Stands in for Unity's UnityEngine.Events.UnityEvent<T0, T1>: listeners added at run time, called in order by Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in GetCalls())
            {
                call(arg0, arg1);
            }
        }
    }
}
