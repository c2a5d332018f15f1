// Stands in for Unity's UnityEngine.EventSystems.IDropHandler: a component that is told when a drag ends over it.
namespace UnityEngine.EventSystems
{
    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
