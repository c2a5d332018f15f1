namespace EltaTix.FFmpeg
{
    /// <summary>
    /// Readies the FFmpeg wrapper: the parser's handler.
    /// </summary>
    internal static class FFmpegUtility
    {
        public static void Init()
        {
            if (!(FFmpegParser.Handler is FFmpegHandler))
            {
                FFmpegParser.Handler = new FFmpegHandler();
            }
        }
    }
}
