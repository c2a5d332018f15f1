// Stands in for FFmpeg.AutoGen's SwsContext: a picture scaler, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct SwsContext
    {
    }
}
