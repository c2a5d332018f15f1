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
        private static string ReadShared(string path)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        [Fact]
        public void LogOfTheRunningProgramIsWrittenToTheDatedLogFile()
        {
            PlayerLoopHost.RunFrame();
            string marker = "log writer test " + Guid.NewGuid();

            Debug.LogError(marker);

            string path = LogWriter.Instance.GetLogPath();
            Assert.EndsWith("/Log/LOG" + DateTime.Now.ToString("yy-MM-dd") + ".log", path);
            string text = string.Empty;
            for (int i = 0; i < 50 && !text.Contains(marker); i++)
            {
                Thread.Sleep(100);
                text = ReadShared(path);
            }
            Assert.Contains("===    Error at [", text);
            Assert.Contains("]===: " + marker, text);
        }
    }
}
