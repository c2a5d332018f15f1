// Stands in for FFmpeg.AutoGen's AVDictionary: a dictionary of options, only ever handled by pointer.
namespace FFmpeg.AutoGen
{
    public struct AVDictionary
    {
    }
}
