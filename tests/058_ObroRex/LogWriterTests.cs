/*
 * Checks that an error logged through Unity's Debug reaches the day's log file named by LogWriter.
 * The file's length is noted before logging so that only newer text is searched. Writing happens
 * later, so the file is polled with shared access while the writer may still hold it open.
 */
using System;
using System.IO;
using System.Threading;
using ObroRex;
using UnityEngine;
using Xunit;

namespace Tests.ObroRex
{
    public class LogWriterTests
    {
        /// <summary>The log from the given offset on (the day's log holds every earlier run of the day).</summary>
        private static string ReadShared(string path, long from)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    // Clamping to the length means an offset past the end reads nothing instead of
                    // failing.
                    stream.Seek(Math.Min(from, stream.Length), SeekOrigin.Begin);
                    return reader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                // A missing or locked file reads as empty, so the caller's loop simply tries
                // again.
                return string.Empty;
            }
        }

        [Fact]
        public void LogOfTheRunningProgramIsWrittenToTheDatedLogFile()
        {
            PlayerLoopHost.RunFrame();
            string marker = "log writer test " + Guid.NewGuid();

            string path = LogWriter.Instance.GetLogPath();
            // With no file yet, the search starts at offset 0.
            long from = File.Exists(path) ? new FileInfo(path).Length : 0;
            Debug.LogError(marker);

            Assert.EndsWith("/Log/LOG" + DateTime.Now.ToString("yy-MM-dd") + ".log", path);
            string text = string.Empty;
            // Up to 50 tries, 100 ms apart, gives the writer about five seconds.
            for (int i = 0; i < 50 && !text.Contains(marker); i++)
            {
                Thread.Sleep(100);
                text = ReadShared(path, from);
            }
            Assert.Contains("===    Error at [", text);
            Assert.Contains("]===: " + marker, text);
        }
    }
}
