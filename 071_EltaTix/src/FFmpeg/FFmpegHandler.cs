/*
 * Turns one FFmpeg run's callbacks into events. OnProgress raises onProgress only for lines that
 * carry a time=, passing the elapsed and total seconds, and OnStart resets the total for the next
 * run.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EltaTix.FFmpeg
{
    /// <summary>
    /// Hands one FFmpeg run's callbacks on as events; a progress message is read for the input's duration
    /// ("Duration: hh:mm:ss.xx") and the time written so far ("time=hh:mm:ss.xx"), in seconds.
    /// </summary>
    internal class FFmpegHandler : IFFmpegHandler
    {
        private static readonly Regex DurationPattern = new Regex(@"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
        private static readonly Regex TimePattern = new Regex(@"time=\s*(\d+):(\d+):(\d+(?:\.\d+)?)");

        public event Action onStart;
        public event Action<string> onFailure;
        public event Action<string> onSuccess;
        public event Action<string, float, float> onProgress;
        public event Action onFinish;

        private float _totalTime;

        public void OnStart()
        {
            _totalTime = 0f;
            if (onStart != null)
            {
                onStart();
            }
        }

        public void OnProgress(string msg)
        {
            Match duration = DurationPattern.Match(msg);
            // Only the first Duration matched after OnStart is kept, so with several inputs the
            // later ones do not replace it; until one is seen, the total passed is 0.
            if (duration.Success && _totalTime == 0f)
            {
                _totalTime = Seconds(duration);
            }
            Match time = TimePattern.Match(msg);
            if (time.Success && onProgress != null)
            {
                onProgress(msg, Seconds(time), _totalTime);
            }
        }

        public void OnFailure(string msg)
        {
            if (onFailure != null)
            {
                onFailure(msg);
            }
        }

        public void OnSuccess(string msg)
        {
            if (onSuccess != null)
            {
                onSuccess(msg);
            }
        }

        public void OnFinish()
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }

        private static float Seconds(Match match)
        {
            // Hours and minutes are read as integers and seconds with their fraction, independent
            // of culture: 00:01:30.50 gives 0 * 3600 + 1 * 60 + 30.5 = 90.5.
            return int.Parse(match.Groups[1].Value) * 3600f + int.Parse(match.Groups[2].Value) * 60f
                + float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        }
    }
}
