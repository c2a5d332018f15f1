// Stands in for FFmpeg.AutoGen's AVCodecContext: a decoder's audio parameters that the player reads.
namespace FFmpeg.AutoGen
{
    public struct AVCodecContext
    {
        public ulong channel_layout;
        public int channels;
        public AVSampleFormat sample_fmt;
        public int sample_rate;
    }
}
