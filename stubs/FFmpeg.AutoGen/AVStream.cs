// Stands in for FFmpeg.AutoGen's AVStream: a stream of an input and its time base.
namespace FFmpeg.AutoGen
{
    public struct AVStream
    {
        public AVRational time_base;
    }
}
