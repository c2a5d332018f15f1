// The project's own event bus of the Tomato module system: one event object per event type, shared through the container.
namespace Tomato.Events
{
    public interface IEventAggregator
    {
        /// <summary>
        /// The one instance of the event type; every caller gets the same.
        /// </summary>
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
