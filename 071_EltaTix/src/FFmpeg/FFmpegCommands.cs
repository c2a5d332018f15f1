/*
 * Builds an ffmpeg argument line and hands it to Run. Run starts the process on a background
 * thread, reads its standard error one character at a time, feeds each line to FFmpegParser and
 * ends with FFmpegParser.End. Locker guards _process and _aborted, which both the worker and Abort
 * touch.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;

namespace EltaTix.FFmpeg
{
    /// <summary>
    /// FFmpeg commands, run by the `ffmpeg` program (Debian's ffmpeg; on PATH) on a worker thread; its output
    /// goes to FFmpegParser. One command runs at a time; Abort ends it.
    /// </summary>
    internal static class FFmpegCommands
    {
        private static readonly object Locker = new object();
        private static Process _process;
        private static bool _aborted;

        /// <summary>
        /// Writes the input video with each sound laid in at its start time (mixed together, the video
        /// stream copied) to the output path.
        /// </summary>
        public static void InsertSound(SoundPosition position)
        {
            // -y overwrites an existing output without asking, and -hide_banner keeps the build
            // banner out of the lines handed to FFmpegParser.
            var args = new StringBuilder("-y -hide_banner -i ").Append(Quote(position.inputPath));
            // A null inserts array counts as none; the command then only writes the input to the
            // output using ffmpeg's default streams.
            int count = position.inserts != null ? position.inserts.Length : 0;
            for (int i = 0; i < count; i++)
            {
                args.Append(" -i ").Append(Quote(position.inserts[i].path));
            }
            if (count > 0)
            {
                var filter = new StringBuilder();
                for (int i = 0; i < count; i++)
                {
                    string delay = Math.Max(0, position.inserts[i].insertTime).ToString(CultureInfo.InvariantCulture);
                    // adelay reads milliseconds and takes one delay per channel; two equal delays
                    // are given, and negative times become 0. For sounds at 1500 and -20 the
                    // filter is
                    // [1:a]adelay=1500|1500[a1];[2:a]adelay=0|0[a2];[a1][a2]amix=inputs=2:duration=longest:normalize=0[aout].
                    filter.AppendFormat("[{0}:a]adelay={1}|{1}[a{0}];", i + 1, delay);
                }
                for (int i = 0; i < count; i++)
                {
                    filter.AppendFormat("[a{0}]", i + 1);
                }
                // normalize=0 keeps each sound at its own level instead of scaling it by the
                // number of inputs.
                filter.AppendFormat("amix=inputs={0}:duration=longest:normalize=0[aout]", count);
                args.Append(" -filter_complex ").Append(Quote(filter.ToString()));
                // Only the video of input 0 and the mix are mapped; the video is copied and the
                // mix is encoded as AAC.
                args.Append(" -map 0:v -map [aout] -c:v copy -c:a aac");
            }
            args.Append(" ").Append(Quote(position.outputPath));
            Run(args.ToString());
        }

        public static void Abort()
        {
            lock (Locker)
            {
                // Whatever its exit code, the running command then ends as failed with the message
                // aborted.
                _aborted = true;
                try
                {
                    if (_process != null && !_process.HasExited)
                    {
                        _process.Kill();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
        }

        private static void Run(string arguments)
        {
            var info = new ProcessStartInfo("ffmpeg", arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            var thread = new Thread(() =>
            {
                FFmpegParser.Start();
                string lastLine = string.Empty;
                int exitCode = -1;
                try
                {
                    Process process = new Process { StartInfo = info };
                    lock (Locker)
                    {
                        _aborted = false;
                        _process = process;
                        process.Start();
                    }
                    // Standard output is read and discarded so its redirected pipe cannot fill up
                    // and stall ffmpeg.
                    process.OutputDataReceived += (s, e) => { };
                    process.BeginOutputReadLine();
                    string line;
                    // FFmpeg writes its progress to standard error, each update ending in a carriage return.
                    var buffer = new StringBuilder();
                    int c;
                    while ((c = process.StandardError.Read()) >= 0)
                    {
                        if (c == '\r' || c == '\n')
                        {
                            line = buffer.ToString();
                            buffer.Length = 0;
                            if (line.Length > 0)
                            {
                                lastLine = line;
                                FFmpegParser.Line(line);
                            }
                        }
                        else
                        {
                            buffer.Append((char)c);
                        }
                    }
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
                catch (Exception e)
                {
                    // An exception, for example when ffmpeg cannot be started, leaves exitCode at
                    // -1 and makes its message the last line.
                    lastLine = e.Message;
                }
                bool aborted;
                lock (Locker)
                {
                    aborted = _aborted;
                    _process = null;
                }
                // Success needs exit code 0 and no abort; the message is the last non-empty line
                // or the exception's message.
                FFmpegParser.End(exitCode == 0 && !aborted, aborted ? "aborted" : lastLine);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static string Quote(string value)
        {
            // Wraps the value in double quotes and escapes inner quotes with a backslash, so a"b
            // becomes "a\"b"; null becomes an empty quoted string.
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
