// Stands in for Unity's UnityEngine.EventSystems.EventTriggerType: the events an EventTrigger entry can answer.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Scroll = 7,
        Select = 9,
        Deselect = 10
    }
}
