using ND3DPPTCommon;

namespace EltaTix.FFmpeg
{
    /// <summary>
    /// Passes what an FFmpeg run reports to the handler, on the main thread: its start, each output line as
    /// progress, then success or failure, then its end.
    /// </summary>
    internal static class FFmpegParser
    {
        public static IFFmpegHandler Handler { get; set; }

        public static void Start()
        {
            Post(h => h.OnStart());
        }

        public static void Line(string line)
        {
            Post(h => h.OnProgress(line));
        }

        public static void End(bool success, string msg)
        {
            Post(h =>
            {
                if (success)
                {
                    h.OnSuccess(msg);
                }
                else
                {
                    h.OnFailure(msg);
                }
                h.OnFinish();
            });
        }

        private static void Post(System.Action<IFFmpegHandler> call)
        {
            Loom.QueueOnMainThread(() =>
            {
                IFFmpegHandler handler = Handler;
                if (handler != null)
                {
                    call(handler);
                }
            });
        }
    }
}
