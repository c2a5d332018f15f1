// Stands in for FFmpeg.AutoGen's AVStream: a stream of an input, its time base, duration and codec parameters, at
// their offsets in Debian's FFmpeg 5.1 (libavformat59, LP64).
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVStream
    {
        [FieldOffset(16)] public AVRational time_base;
        /// <summary>In time_base units; long.MinValue (AV_NOPTS_VALUE) when unknown.</summary>
        [FieldOffset(32)] public long duration;
        [FieldOffset(208)] public AVCodecParameters* codecpar;
    }
}
