// Stands in for FFmpeg.AutoGen's AVPacket: one demuxed packet (timestamps in its stream's time base), laid out as in
// Debian's FFmpeg 5.1 (libavcodec59, LP64: 104 bytes), since the player allocates it itself.
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Explicit, Size = 104)]
    public struct AVPacket
    {
        [FieldOffset(8)] public long pts;
        [FieldOffset(32)] public int size;
        [FieldOffset(36)] public int stream_index;
        [FieldOffset(64)] public long duration;
    }
}
