// Stands in for Unity's UnityEngine.EventSystems.IPointerExitHandler: a component that is told when the pointer leaves it.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
