// Stands in for Unity's UnityEngine.EventSystems.IEventSystemHandler: the base of every interface that ExecuteEvents delivers to.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
