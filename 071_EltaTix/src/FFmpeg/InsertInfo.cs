namespace EltaTix.FFmpeg
{
    /// <summary>
    /// One sound file laid into a video, starting insertTime milliseconds into it.
    /// </summary>
    public class InsertInfo
    {
        public int insertTime;
        public string path;
    }
}
