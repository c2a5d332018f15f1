// Stands in for Unity's UnityEngine.Video.VideoPlayer: keeps its URL and whether it plays; no frame is decoded, so it has no texture.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }

        public bool isPlaying { get; private set; }

        public Texture texture { get { return null; } }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
