// Stands in for FFmpeg.AutoGen's AVRational: a fraction (time bases).
namespace FFmpeg.AutoGen
{
    public struct AVRational
    {
        public int num;
        public int den;
    }
}
