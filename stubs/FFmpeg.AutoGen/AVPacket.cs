// Stands in for FFmpeg.AutoGen's AVPacket: one demuxed packet (timestamps in its stream's time base).
namespace FFmpeg.AutoGen
{
    public unsafe struct AVPacket
    {
        public long pts;
        public long dts;
        public byte* data;
        public int size;
        public int stream_index;
        public long duration;
    }
}
