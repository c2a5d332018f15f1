// Stands in for Unity's UnityEngine.EventSystems.IDragHandler: a component that is told each time the pointer moves while it is dragged.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
