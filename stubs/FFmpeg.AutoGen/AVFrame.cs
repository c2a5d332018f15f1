// Stands in for FFmpeg.AutoGen's AVFrame: a decoded frame, its planes and their line sizes, and its best-effort timestamp.
namespace FFmpeg.AutoGen
{
    public unsafe struct AVFrame
    {
        public byte** data;
        public int* linesize;
        public long best_effort_timestamp;
    }
}
