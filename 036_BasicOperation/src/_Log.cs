/*
 * Routes log messages to a daily file and an optional callback; the class is marked obsolete. Each
 * public method hands a level and text to Log, which puts a header naming the writer in front,
 * then passes the result to WriteToLogFile, WriteToScreen and LogCallback in that order. File
 * writing happens only on Windows and only for levels at or above _logType, is serialized by one
 * lock, and the first file write of the process also sweeps old files from the log folder.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

namespace BasicOperation
{
    [Obsolete("Please use LogHelper replace.")]
    public class _Log
    {
        /// <summary>
        /// Levels compare by enum order, Info &lt; Warning &lt; Error &lt; Exception, so the
        /// default Info lets every level into the file.
        /// </summary>
        public static LogType _logType = LogType.Info;

        public delegate void LogFormat1(string format, params object[] args);

        public delegate void LogFormat2(UnityEngine.Object context, string format, params object[] args);

        /// <summary>
        /// When set, this receives the same headed text after the file write.
        /// </summary>
        public static UnityAction<string> LogCallback;

        // Write log  
        static object locker = new object();
        //使用相对路径保存日志
        static string fileFolderPath = Path.Combine(Application.dataPath + @"/../", @"BasicOperation_Log");
        /// <summary>
        /// Starts true so that DeleteOldFile sweeps once; the flag is set to false after that first
        /// sweep, and later calls return at once.
        /// </summary>
        static bool withoutDeleteOldLogFile = true;

        /// <summary>  
        /// 输出异常  
        /// </summary>  
        public static void Error(Exception e)
        {
            // The message and stack trace are joined with CRLF and logged at the Exception level.
            Log(LogType.Exception, Debug.LogErrorFormat, Debug.LogErrorFormat, null, string.Format("{0}\r\n{1}", e.Message, e.StackTrace), null);
        }

        // 输出普通日志
        public static void Info(object writer, string format, params object[] args)
        {
            Log(LogType.Info, Debug.LogFormat, Debug.LogFormat, writer, format, args);
        }

        // 输出警告
        public static void Warning(object writer, string format, params object[] args)
        {
            Log(LogType.Warning, Debug.LogWarningFormat, Debug.LogWarningFormat, writer, format, args);
        }

        // 输出错误
        public static void Error(object writer, string format, params object[] args)
        {
            Log(LogType.Error, Debug.LogErrorFormat, Debug.LogErrorFormat, writer, format, args);
        }

        // 生成日志头
        private static string GenHead(object writer)
        {
            // A null writer gives no header, so the text starts with format itself.
            if (writer == null)
            {
                return string.Empty;
            }

            string head = string.Empty;
            MonoBehaviour script = writer as MonoBehaviour;
            if (script != null)
            {
                // A MonoBehaviour writer is named by its GameObject and script type, and any other
                // object by its type alone.
                head = string.Format("GameObject:{0},Mono:{1}] : ", script.gameObject.name, script.GetType());
            }
            else
            {
                head = string.Format("[Object:{0}] : ", writer.GetType());
            }
            return head;
        }

        // 输出日志
        private static void Log(LogType logType, LogFormat1 log1, LogFormat2 log2, object writer, string format, params object[] args)
        {
            string printStr = GenHead(writer) + format;
            try
            {
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            WriteToLogFile(logType, printStr);
            WriteToScreen(logType, printStr);                        
            if (LogCallback != null)
            {
                LogCallback(printStr);
            }
        }

        private static void WriteToLogFile(LogType logType, string log)
        {
            if (!PlatformUtility.IsWindows)
                return;

            // Example: with _logType set to Error, Info and Warning are skipped while Error and
            // Exception are written.
            if (logType < _logType)
                return;

            // There is one file per local day, named in the yyyyMMdd.log pattern, so entries after
            // midnight go to a new file.
            string logFileName = LogFileName();

            // ---------------写到logfile 中------------------------------
            string file = Path.Combine(fileFolderPath, logFileName);
            string perLog = string.Format("{0}  {1} -- {2}", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), logType.ToString(), log);

            // A failed write is reported to the Unity console and is not passed on to the caller.
            try
            {
                lock (locker)
                {
                    if (File.Exists(file))
                    {
                        using (StreamWriter sw = new StreamWriter(file, true, encoding: Encoding.UTF8))
                        {
                            sw.WriteLine(perLog);
                        }
                    }
                    else
                    {
                        // The folder is created only on the path where the file is missing.
                        if (!Directory.Exists(fileFolderPath))
                            Directory.CreateDirectory(fileFolderPath);

                        FileInfo info = new FileInfo(file);

                        // AppendText creates the file and writes UTF-8 text.
                        using (StreamWriter sw = info.AppendText())
                        {
                            sw.WriteLine(perLog);
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                Debug.LogError(e0);
            }
            DeleteOldFile();
        }

        private static void WriteToScreen(LogType logType, string log)
        {
        }

        private static void DeleteOldFile()
        {
            if (!withoutDeleteOldLogFile)
                return;

            if (Directory.Exists(fileFolderPath))
            {
                try
                {
                    string[] files = Directory.GetFiles(fileFolderPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo fi = new FileInfo(files[i]);
                        // Age is taken from the creation time in whole days, and its absolute
                        // value is used. A file 40 days old is deleted, and one exactly 31 days
                        // old is kept.
                        if (Mathf.Abs(((DateTime.Now - fi.CreationTime)).Days) > 31)
                        {
                            fi.Delete();
                        }
                    }
                }
                catch (Exception e0)
                {
                    Debug.LogError(e0);
                }
            }
            withoutDeleteOldLogFile = false;
        }

        private static string LogFileName()
        {
            return String.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd"));
        }

        public enum LogType
        {
            Info,
            Warning,
            Error,
            Exception,
        }
    }
}
