// Stands in for Unity's UnityEngine.EventSystems.IBeginDragHandler: a component that is told when a drag of it starts.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
