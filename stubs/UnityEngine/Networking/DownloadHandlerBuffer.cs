// Stands in for Unity's UnityEngine.Networking.DownloadHandlerBuffer: keeps the body in memory.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
