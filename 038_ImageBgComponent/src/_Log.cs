/*
 * Writes log lines to a daily file in a Log folder under the per-user roaming path, with a
 * type-name header for the writer object. The three writer overloads pass through Log to
 * WriteToLogFile. WriteToLogFile drops entries below the _logType threshold, appends under a lock,
 * and then calls DeleteOldFile, which prunes old files at most once per process.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace ImageBgComponent
{
    public class _Log
    {
        public enum LogType
        {
            Info,
            Warning,
            Error,
            Exception
        }
        public delegate void LogFormat1(string format, params object[] args);
        public delegate void LogFormat2(UnityEngine.Object context, string format, params object[] args);

        /// <summary>
        /// Threshold for file output; the enum order is Info &lt; Warning &lt; Error &lt;
        /// Exception, so setting Error drops Info and Warning entries.
        /// </summary>
        public static _Log.LogType _logType = _Log.LogType.Info;

        static object locker = new object();

        static string _roamingPath
        {
            get
            {
                if (PlatformUtility.IsWindows)
                {
                    return Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), Application.productName);
                }
                else
                {
                    return System.IO.Path.Combine(Application.temporaryCachePath, Application.productName);
                }
            }
        }
        /// <summary>
        /// Static initializers run in text order, so this must come before fileFolderPath, which is
        /// built from it.
        /// </summary>
        static string roamingPath = _roamingPath;

        public static string fileFolderPath = Path.Combine(roamingPath, "Log");
        /// <summary>
        /// While true, the next DeleteOldFile call prunes files; that call then sets it false, so
        /// pruning happens at most once per process.
        /// </summary>
        static bool withoutDeleteOldLogFile = true;


        public static void Error(Exception e)
        {
            // Exceptions are written at the Exception level, with the message and the stack trace
            // on separate lines.
            _Log.WriteToLogFile(_Log.LogType.Exception, string.Format("{0}\r\n{1}", e.Message, e.StackTrace));
        }

        public static void Info(object writer, string format, params object[] args)
        {
            _Log.Log(_Log.LogType.Info, new _Log.LogFormat1(Debug.LogFormat), new _Log.LogFormat2(Debug.LogFormat), writer, format, args);
        }

        public static void Warning(object writer, string format, params object[] args)
        {
            _Log.Log(_Log.LogType.Warning, new _Log.LogFormat1(Debug.LogWarningFormat), new _Log.LogFormat2(Debug.LogWarningFormat), writer, format, args);
        }

        public static void Error(object writer, string format, params object[] args)
        {
            _Log.Log(_Log.LogType.Error, new _Log.LogFormat1(Debug.LogErrorFormat), new _Log.LogFormat2(Debug.LogErrorFormat), writer, format, args);
        }

        private static string GenHead(object writer)
        {
            if (writer == null)
            {
                return string.Empty;
            }
            string result = string.Empty;
            MonoBehaviour monoBehaviour = writer as MonoBehaviour;
            // Any non-null writer gives a header such as "[Object:SomeType] : ", built from its
            // runtime type.
            result = $"[Object:{writer.GetType()}] : ";
            return result;
        }

        private static void Log(_Log.LogType logType, _Log.LogFormat1 log1, _Log.LogFormat2 log2, object writer, string format, params object[] args)
        {
            string log3 = GenHead(writer) + format;
            try
            {

            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            _Log.WriteToLogFile(logType, log3);
        }

        private static void WriteToLogFile(_Log.LogType logType, string log)
        {
            if (logType < _Log._logType)
            {
                return;
            }
            // One file per calendar day, named from the current date as yyyyMMdd.log inside
            // fileFolderPath.
            string path = Path.Combine(fileFolderPath, _Log.LogFileName());
            // Each line holds a yyyy:MM:dd HH:mm:ss timestamp, the level name and the text, as in
            // "... Warning -- [Object:SomeType] : text".
            string text = string.Format("{0}  {1} -- {2}", DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), logType, log);
            // The lock serializes appends from threads in this process; any I/O exception goes to
            // the Unity console and the entry is lost.
            lock (locker)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(path, true, Encoding.UTF8))
                        {
                            streamWriter.WriteLine(text);
                        }
                    }
                    else
                    {
                        // The folder is created only when the day's file is missing; AppendText
                        // then creates the file.
                        if (!Directory.Exists(fileFolderPath))
                            Directory.CreateDirectory(fileFolderPath);
                        FileInfo fileInfo = new FileInfo(path);
                        using (StreamWriter streamWriter = fileInfo.AppendText())
                        {
                            streamWriter.WriteLine(text);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }

            _Log.DeleteOldFile();
        }

        private static void DeleteOldFile()
        {
            if (!withoutDeleteOldLogFile)
            {
                return;
            }
            if (Directory.Exists(fileFolderPath))
            {
                try
                {
                    string[] files = Directory.GetFiles(fileFolderPath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo fileInfo = new FileInfo(files[i]);
                        // Deletes files whose creation time is more than 31 whole days from now in
                        // either direction: a 32-day-old file goes and a 31-day-old one stays.
                        if (Mathf.Abs(((TimeSpan)(DateTime.Now - fileInfo.CreationTime)).Days) > 31)
                        {
                            fileInfo.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
            withoutDeleteOldLogFile = false;
        }

        private static string LogFileName()
        {
            return string.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd"));
        }
    }
}
