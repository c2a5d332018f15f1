namespace EltaTix.FFmpeg
{
    /// <summary>
    /// A sound merge: the video read, the video written, and the sounds laid into it.
    /// </summary>
    public class SoundPosition
    {
        public string inputPath;
        public string outputPath;
        public InsertInfo[] inserts;
    }
}
