namespace ND3DPPTEventBus
{
    /// <summary>
    /// The type an event is dispatched under; each event class keeps its types as static instances, and listeners
    /// are found by that instance.
    /// </summary>
    public class BaseEventType
    {
        public EventOperationEnum Operation { get; private set; }

        public BaseEventType(EventOperationEnum operation)
        {
            Operation = operation;
        }
    }
}
