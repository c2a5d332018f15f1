// Stands in for FFmpeg.AutoGen's AVFrame: a decoded frame, its planes and their line sizes, its samples and
// its best-effort timestamp, at their offsets in Debian's FFmpeg 5.1 (libavutil57, LP64); the frame itself is FFmpeg's.
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct AVFrame
    {
        /// <summary>uint8_t *data[8], held in the frame.</summary>
        [FieldOffset(0)] private fixed long planes[8];
        /// <summary>int linesize[8].</summary>
        [FieldOffset(64)] public fixed int linesize[8];
        [FieldOffset(96)] public byte** extended_data;
        [FieldOffset(112)] public int nb_samples;
        [FieldOffset(344)] public long best_effort_timestamp;

        /// <summary>The frame's plane pointers (the address of its data array).</summary>
        public byte** data
        {
            get
            {
                fixed (long* p = planes)
                {
                    return (byte**)p;
                }
            }
        }
    }
}
