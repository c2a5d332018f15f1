using UnityEngine.EventSystems;

namespace SylaTec
{
    /// <summary>
    /// Base of the play-state event handler interfaces, which ExecuteEvents delivers to an item's components.
    /// </summary>
    public interface IEventInterfaces : IEventSystemHandler
    {
    }
}
