// Stands in for Unity's UnityEngine.Networking.DownloadHandlerAudioClip: reads the body as a sound.
using System.IO;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;
        private AudioClip _clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
        }

        /// <summary>The downloaded clip (format and length read from the file; null before the body arrives).</summary>
        public AudioClip audioClip
        {
            get
            {
                if (_clip == null && data != null)
                {
                    _clip = AudioClip.FromBytes(data, Path.GetFileNameWithoutExtension(_url));
                }
                return _clip;
            }
        }
    }
}
