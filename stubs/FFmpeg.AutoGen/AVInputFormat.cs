// Stands in for FFmpeg.AutoGen's AVInputFormat: an input format, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct AVInputFormat
    {
    }
}
