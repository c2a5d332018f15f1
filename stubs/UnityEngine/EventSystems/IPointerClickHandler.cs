// Stands in for Unity's UnityEngine.EventSystems.IPointerClickHandler: a component that is told when it is clicked (pressed and released on it).
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
