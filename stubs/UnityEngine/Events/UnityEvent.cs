// Stands in for Unity's UnityEngine.Events.UnityEvent: listeners added at run time, called in order by Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in GetCalls())
            {
                call();
            }
        }
    }
}
