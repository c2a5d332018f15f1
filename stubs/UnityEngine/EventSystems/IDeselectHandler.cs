// Stands in for Unity's UnityEngine.EventSystems.IDeselectHandler: a component that is told when it stops being the selected object.
namespace UnityEngine.EventSystems
{
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
