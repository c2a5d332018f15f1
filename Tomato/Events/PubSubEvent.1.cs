// The project's own Tomato event that carries a payload of type TPayload.
namespace Tomato.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
    }
}
