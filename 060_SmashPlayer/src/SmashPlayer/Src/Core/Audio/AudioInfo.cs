using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// An audio stream's file, duration, channel count and sample rate.
    /// </summary>
    public class AudioInfo : StreamInfo
    {
        public int channels { get; set; }
        public int sampleRate { get; set; }
    }
}
