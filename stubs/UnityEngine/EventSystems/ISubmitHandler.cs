// Stands in for Unity's UnityEngine.EventSystems.ISubmitHandler: a component that is told of a submit (Enter) while selected.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
