// Stands in for Unity's UnityEngine.EventSystems.IEndDragHandler: a component that is told when a drag of it ends.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
