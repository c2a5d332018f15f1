// Stands in for FFmpeg.AutoGen's AVFormatContext: an opened input (none opens here).
namespace FFmpeg.AutoGen
{
    public struct AVFormatContext
    {
    }
}
