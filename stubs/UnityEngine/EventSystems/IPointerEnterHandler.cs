// Stands in for Unity's UnityEngine.EventSystems.IPointerEnterHandler: a component that is told when the pointer enters it.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
