// Stands in for Unity's UnityEngine.EventSystems.AxisEventData: a navigation move (arrow keys) sent to the selected object.
namespace UnityEngine.EventSystems
{
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
