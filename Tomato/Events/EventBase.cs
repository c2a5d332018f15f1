// The project's own base of the Tomato events that IEventAggregator hands out.
namespace Tomato.Events
{
    public abstract class EventBase
    {
    }
}
