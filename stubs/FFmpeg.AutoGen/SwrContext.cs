// Stands in for FFmpeg.AutoGen's SwrContext: an audio resampler, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct SwrContext
    {
    }
}
