// Stands in for Unity's UnityEngine.Networking.DownloadHandlerTexture: the handler UnityWebRequestTexture.GetTexture gives its request.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
    }
}
