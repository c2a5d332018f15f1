// Stands in for Unity's UnityEngine.EventSystems.IPointerDownHandler: a component that is told when a pointer button is pressed on it.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
