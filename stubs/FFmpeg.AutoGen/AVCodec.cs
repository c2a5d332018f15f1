// Stands in for FFmpeg.AutoGen's AVCodec: a decoder, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct AVCodec
    {
    }
}
