namespace ND3DPPTEventBus
{
    /// <summary>
    /// An event on the editor's event bus, dispatched to the listeners of its type.
    /// </summary>
    public class BaseEvent
    {
        public BaseEventType Type { get; private set; }

        public BaseEvent(BaseEventType type)
        {
            Type = type;
        }
    }
}
