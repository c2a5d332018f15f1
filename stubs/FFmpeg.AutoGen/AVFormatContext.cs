// Stands in for FFmpeg.AutoGen's AVFormatContext: an opened input's streams and duration, at their offsets in
// Debian's FFmpeg 5.1 (libavformat59, LP64); the context itself is FFmpeg's.
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVFormatContext
    {
        [FieldOffset(48)] public AVStream** streams;
        /// <summary>In AV_TIME_BASE units (microseconds); long.MinValue (AV_NOPTS_VALUE) when unknown.</summary>
        [FieldOffset(72)] public long duration;
    }
}
