// Stands in for FFmpeg.AutoGen's SwsFilter: a scaler's filter, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct SwsFilter
    {
    }
}
