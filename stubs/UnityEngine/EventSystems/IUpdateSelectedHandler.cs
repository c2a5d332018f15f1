// Stands in for Unity's UnityEngine.EventSystems.IUpdateSelectedHandler: a component that is told every frame while it is selected.
namespace UnityEngine.EventSystems
{
    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }
}
