/*
 * Appends timestamped log lines to one file per day and prunes old log files. LogHelper and _Log
 * are two copies of the same logger that write to different folders under
 * persistentDataPath/productName, namely Log and AI_Assistant_Log. Each keeps its own threshold,
 * lock and cleanup flag, so the two never share a file. Every public call goes through Log or
 * straight to WriteToLogFile. WriteToLogFile drops messages below the threshold, appends under a
 * lock and then calls DeleteOldFile, which scans the folder only once per process for each class.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Log辅助类
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Declaration order is the severity order, because WriteToLogFile compares the values:
        /// Info &lt; Warning &lt; Error &lt; Exception.
        /// </summary>
        public enum LogType
        {
            Info,
            Warning,
            Error,
            Exception,
        }

        /// <summary>
        /// Minimum level that gets written. With Warning, for example, Info calls return early
        /// while Error and Exception are still written.
        /// </summary>
        static public LogType _logType = LogType.Info;

        /// <summary>
        /// Serializes appends from different threads within this class only; _Log has its own lock.
        /// </summary>
        static object locker = new object();

        public delegate void LogFormat1(string format, params object[] args);
        public delegate void LogFormat2(UnityEngine.Object context, string format, params object[] args);

        /// <summary>
        /// Computed once, at type initialization, from Unity's Application paths.
        /// </summary>
        static string roamingPath =  Path.Combine(UnityEngine.Application.persistentDataPath, UnityEngine.Application.productName);
        public static string fileFolderPath = Path.Combine(roamingPath, "Log");

        /// <summary>
        /// True until the first write runs a cleanup pass. DeleteOldFile then clears it even if the
        /// folder was absent, so pruning happens at most once per process.
        /// </summary>
        static bool withoutDeleteOldLogFile = true;

        #region API
        public static void Error(Exception e)
        {
            // Message and stack trace are joined with CRLF, so one exception spans several lines
            // in the file, labelled Exception.
            WriteToLogFile(LogType.Exception, string.Format("{0}\r\n{1}", e.Message, e.StackTrace));
        }

        public static void Info(object writer, string format, params object[] args)
        {
            // The level only decides filtering and the label in the file; all three API methods
            // share the same path.
            Log(LogType.Info, Debug.LogFormat, Debug.LogFormat, writer, format, args);
        }

        public static void Warning(object writer, string format, params object[] args)
        {
            Log(LogType.Warning, Debug.LogWarningFormat, Debug.LogWarningFormat, writer, format, args);
        }

        public static void Error(object writer, string format, params object[] args)
        {
            Log(LogType.Error, Debug.LogErrorFormat, Debug.LogErrorFormat, writer, format, args);
        }
        #endregion

        static string GenHead(object writer)
        {
            // A null writer gives no prefix. Otherwise the prefix holds the writer's full runtime
            // type name, in the form "[Object:TypeName] : ".
            if (writer == null)
                return string.Empty;

            string head = string.Empty;
            MonoBehaviour monobehavior = writer as MonoBehaviour;
            head = string.Format("[Object:{0}] : ", writer.GetType());
            return head;
        }

        static void Log(LogType logType, LogFormat1 log1, LogFormat2 log2, object writer, string format, params object[] args)
        {
            string head = GenHead(writer);
            string log = head + format;

            WriteToLogFile(logType, log);
        }

        static void WriteToLogFile(LogType logType, string log)
        {
            // Messages whose level is below the threshold end here, before any file or cleanup
            // work.
            if (logType < _logType)
                return;

            // The file name comes from today's local date, so a new file starts when the date
            // changes and each entry lands in the file of the day it was written.
            string filePath = Path.Combine(fileFolderPath, LogFileName());

            // Line layout: time with colons between the date parts, two spaces, level name, " --
            // ", then the message.
            string text = string.Format("{0}  {1} -- {2}", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), logType, log);
            // Enter sits before the try, so finally calls Exit only once the lock is actually
            // held.
            Monitor.Enter(locker);
            try
            {
                try
                {
                    // An existing file is opened for append with UTF-8. A new one needs its folder
                    // created first, after which AppendText creates the file.
                    if (File.Exists(filePath))
                    {
                        using (StreamWriter writer = new System.IO.StreamWriter(filePath, true, System.Text.Encoding.UTF8))
                        {
                            writer.WriteLine(text);
                        }
                    }
                    else
                    {
                        if (!Directory.Exists(fileFolderPath))
                            Directory.CreateDirectory(fileFolderPath);
                        FileInfo file = new FileInfo(filePath);
                        using (StreamWriter writer = file.AppendText())
                        {
                            writer.WriteLine(text);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // I/O failures go to the Unity console only and are not rethrown, so a failed
                    // write never reaches the caller.
                    Debug.LogError(e);
                }
            }
            finally
            {
                Monitor.Exit(locker);
            }

            // Cleanup runs outside the lock and after the write, so today's file already exists
            // when the folder is scanned.
            DeleteOldFile();
        }

        /// <summary>
        /// 删除旧日志文件
        /// </summary>
        static void DeleteOldFile()
        {
            if (withoutDeleteOldLogFile)
            {
                if (Directory.Exists(fileFolderPath))
                {
                    try
                    {
                        var files = Directory.GetFiles(fileFolderPath);
                        for (int i = 0; i < files.Length; ++i)
                        {
                            var fileInfo = new FileInfo(files[i]);
                            // Age is the whole number of days between now and the file's creation
                            // time. A file 31 days old is kept, and one 32 days old is deleted.
                            var timeSpan = Mathf.Abs((DateTime.Now - fileInfo.CreationTime).Days);
                            if (timeSpan > 31)
                            {
                                fileInfo.Delete();
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // One failure ends the pass for all remaining files. Because the flag is
                        // still cleared below, no retry follows in this process.
                        Debug.LogError(e);
                    }
                }
                withoutDeleteOldLogFile = false;
            }
        }

        static string LogFileName()
        {
            // The yyyyMMdd pattern gives an eight-digit name per local calendar day, followed by
            // ".log".
            return string.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd"));
        }
    }

    /// <summary>
    /// Same logger as LogHelper, but writing to the AI_Assistant_Log folder. Its threshold, lock
    /// and cleanup flag are separate from LogHelper's.
    /// </summary>
    public class _Log
    {
        public enum LogType
        {
            Info,
            Warning,
            Error,
            Exception,
        }

        static public LogType _logType = LogType.Info;

        static object locker = new object();

        public delegate void LogFormat1(string format, params object[] args);
        public delegate void LogFormat2(UnityEngine.Object context, string format, params object[] args);

        public static string PATH_LocalTemp = Path.Combine(UnityEngine.Application.persistentDataPath, UnityEngine.Application.productName);
        public static string fileFolderPath = Path.Combine(PATH_LocalTemp, "AI_Assistant_Log");

        static bool withoutDeleteOldLogFile = true;

        #region API
        public static void Error(Exception e)
        {
            WriteToLogFile(LogType.Exception, string.Format("{0}\r\n{1}", e.Message, e.StackTrace));
        }

        public static void Info(object writer, string format, params object[] args)
        {
            Log(LogType.Info, Debug.LogFormat, Debug.LogFormat, writer, format, args);
        }

        public static void Warning(object writer, string format, params object[] args)
        {
            Log(LogType.Warning, Debug.LogWarningFormat, Debug.LogWarningFormat, writer, format, args);
        }

        public static void Error(object writer, string format, params object[] args)
        {
            Log(LogType.Error, Debug.LogErrorFormat, Debug.LogErrorFormat, writer, format, args);
        }
        #endregion

        static string GenHead(object writer)
        {
            if (writer == null)
                return string.Empty;

            string head = string.Empty;
            MonoBehaviour monobehavior = writer as MonoBehaviour;
            head = string.Format("[Object:{0}] : ", writer.GetType());
            return head;
        }

        static void Log(LogType logType, LogFormat1 log1, LogFormat2 log2, object writer, string format, params object[] args)
        {
            string head = GenHead(writer);
            string log = head + format;

            WriteToLogFile(logType, log);
        }

        static void WriteToLogFile(LogType logType, string log)
        {
            if (logType < _logType)
                return;

            string filePath = Path.Combine(fileFolderPath, LogFileName());

            string text = string.Format("{0}  {1} -- {2}", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), logType, log);
            // Here Monitor.Enter sits inside the outer try and the catch lies outside the lock. An
            // I/O failure therefore releases the lock in finally before it is sent to the console.
            try
            {
                Monitor.Enter(locker);
                try
                {
                    if (File.Exists(filePath))
                    {
                        using (StreamWriter writer = new System.IO.StreamWriter(filePath, true, System.Text.Encoding.UTF8))
                        {
                            writer.WriteLine(text);
                        }
                    }
                    else
                    {
                        if (!Directory.Exists(fileFolderPath))
                            Directory.CreateDirectory(fileFolderPath);
                        FileInfo file = new FileInfo(filePath);
                        using (StreamWriter writer = file.AppendText())
                        {
                            writer.WriteLine(text);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            // Same one-time cleanup as LogHelper, run after the lock is released.
            DeleteOldFile();
        }

        /// <summary>
        /// 删除旧日志文件
        /// </summary>
        static void DeleteOldFile()
        {
            if (withoutDeleteOldLogFile)
            {
                if (Directory.Exists(fileFolderPath))
                {
                    try
                    {
                        var files = Directory.GetFiles(fileFolderPath);
                        for (int i = 0; i < files.Length; ++i)
                        {
                            var fileInfo = new FileInfo(files[i]);
                            var timeSpan = Mathf.Abs((DateTime.Now - fileInfo.CreationTime).Days);
                            // Files more than 31 whole days past their creation time are deleted;
                            // the comparison uses absolute days.
                            if (timeSpan > 31)
                            {
                                fileInfo.Delete();
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
                withoutDeleteOldLogFile = false;
            }
        }

        static string LogFileName()
        {
            return string.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd"));
        }
    }
}
