// Stands in for FFmpeg.AutoGen's AVMediaType: the kind of a stream.
namespace FFmpeg.AutoGen
{
    public enum AVMediaType
    {
        AVMEDIA_TYPE_VIDEO = 0,
        AVMEDIA_TYPE_AUDIO = 1,
    }
}
