// Stands in for Unity's UnityEngine.Event: the GUI event being handled; the frame loop sets Event.current before it calls OnGUI.
namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }

        public EventModifiers modifiers { get; set; }
    }
}
