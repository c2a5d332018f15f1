// Stands in for Unity's UnityEngine.EventSystems.IScrollHandler: a component that is told when the scroll wheel turns over it.
namespace UnityEngine.EventSystems
{
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
