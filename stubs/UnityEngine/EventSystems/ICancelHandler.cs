// Stands in for Unity's UnityEngine.EventSystems.ICancelHandler: a component that is told of a cancel (Escape) while selected.
namespace UnityEngine.EventSystems
{
    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
