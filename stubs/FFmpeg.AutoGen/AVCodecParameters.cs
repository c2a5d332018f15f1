// Stands in for FFmpeg.AutoGen's AVCodecParameters: a stream's codec parameters, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct AVCodecParameters
    {
    }
}
