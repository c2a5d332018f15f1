// Stands in for Unity's UnityEngine.EventSystems.IPointerUpHandler: a component that is told when a pointer button pressed on it is released.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
