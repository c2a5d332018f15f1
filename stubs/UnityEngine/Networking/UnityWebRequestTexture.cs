// Stands in for Unity's UnityEngine.Networking.UnityWebRequestTexture: makes a GET request for an image.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
        }
    }
}
