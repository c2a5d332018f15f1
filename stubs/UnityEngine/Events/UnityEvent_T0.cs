// Stands in for Unity's UnityEngine.Events.UnityEvent<T0>: listeners added at run time, called in order by Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in GetCalls())
            {
                call(arg0);
            }
        }
    }
}
