// Stands in for FFmpeg.AutoGen's AVCodecContext: the fields of a decoder's context that the player reads, at their
// offsets in Debian's FFmpeg 5.1 (libavcodec59, LP64: x86_64 and arm64); the context itself is FFmpeg's.
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Explicit)]
    public struct AVCodecContext
    {
        [FieldOffset(116)] public int width;
        [FieldOffset(120)] public int height;
        [FieldOffset(136)] public AVPixelFormat pix_fmt;
        [FieldOffset(352)] public int sample_rate;
        [FieldOffset(356)] public int channels;
        [FieldOffset(360)] public AVSampleFormat sample_fmt;
        [FieldOffset(384)] public ulong channel_layout;
    }
}
