// Stands in for Unity's UnityEngine.EventSystems.IMoveHandler: a component that is told of a navigation move while selected.
namespace UnityEngine.EventSystems
{
    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }
}
