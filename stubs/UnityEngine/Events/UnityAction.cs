// Stands in for Unity's UnityEngine.Events.UnityAction: a callback delegate for UnityEvent listeners.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
