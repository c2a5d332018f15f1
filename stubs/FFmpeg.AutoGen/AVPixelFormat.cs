// Stands in for FFmpeg.AutoGen's AVPixelFormat: the pixel format the player converts video frames to.
namespace FFmpeg.AutoGen
{
    public enum AVPixelFormat
    {
        AV_PIX_FMT_RGBA = 26,
    }
}
