// Stands in for Unity's UnityEngine.Networking.UnityWebRequestMultimedia: makes a GET request for a sound.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType));
        }
    }
}
