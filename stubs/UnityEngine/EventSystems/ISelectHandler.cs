// Stands in for Unity's UnityEngine.EventSystems.ISelectHandler: a component that is told when it becomes the selected object.
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
