/*
 * Writes timestamped log lines to one file per day in a configured folder, but only while a marker
 * file named log.config exists in the app root folder. The same lines go to the Unity console only
 * in the editor and on Android. Initialize must run first: until it does, the marker path is
 * empty, so nothing is written to file, and console output stays off. Initialize also deletes
 * files in the log folder that are older than the retention period, and a lock serialises file
 * writes from different threads.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
namespace PriviZo.CutModuleLog
{
    public class LogHelper {
        public enum LogType
        {
            Info,
            Warning,
            Error,
        }

        static object locker = new object();
        static string logDirectoryPath = string.Empty;
        /// <summary>
        /// Retention in whole days: a file is deleted only when its age in days is greater than
        /// this value. With 5, a file six days old is deleted and one five days and 23 hours old is
        /// kept.
        /// </summary>
        static int logMaxCacheDays = 5;

        static string logMarkFile = "log.config"; //标记文件  只有该文件存在 才输出日志  发生严重错误时 打开这个标记文件 确保能收集到线上日志
        static string logMarkFilePath = string.Empty;

        static bool isCanWriteConsole = false;


        public static void Initialize(string appRootDirPath, string logDirPath, int maxCacheDays)
        {
            logDirectoryPath = logDirPath;
            logMaxCacheDays = maxCacheDays;
            logMarkFilePath = Path.Combine(appRootDirPath, logMarkFile);
            //根据平台判断是否可以 向控制台输出日志
            isCanWriteConsole = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.LinuxEditor || Application.platform == RuntimePlatform.Android;

            //每次进来时  删除旧的日志
            DeleteOutdatedFile();
        }

        public static string GetLogDirectory()
        {
            return logDirectoryPath;
        }
        public static void Log(string message, LogType logType = LogType.Info)
        {
            // The path is rebuilt on every call, so entries written after midnight go to the next
            // day's file.
            string filePath = Path.Combine(logDirectoryPath, LogFileName());
            string logContent = LogHead(logType) + message;
            WirteLogFile(filePath, logContent);
            WriteConsole(logContent, logType);
        }

        public static void LogError(Exception e, string message = "")
        {
            string filePath = Path.Combine(logDirectoryPath, LogFileName()); ;
            // Adds the exception's source, message and stack trace after the caller's message,
            // separated by CRLF.
            string logContent = LogHead(LogType.Error) + message + "\r\n" + string.Format("Target:{0},Message:{1}\r\n{2}", e.Source, e.Message, e.StackTrace);

            WirteLogFile(filePath, logContent);
            WriteConsole(logContent, LogType.Error);
        }

        public static void LogError(string message)
        {
            // Null or empty messages are dropped completely.
            if (!string.IsNullOrEmpty(message))
            {
                string filePath = Path.Combine(logDirectoryPath, LogFileName()); ;
                string logContent = LogHead(LogType.Error) + message;

                WirteLogFile(filePath, logContent);
                WriteConsole(logContent, LogType.Error);
            }
        }


        /// <summary>
        /// Builds a JSON-style object that leaves out empty fields but always ends with TimeSpan.
        /// For example, module A, an empty class, method C, desc D and 1.5 give
        /// {"Module":"A","Method":"C","Desc":"D","TimeSpan":"1.5"}.
        /// </summary>
        public static void Log(string moduleName, string className, string methodName, string desc, float timeSpan, LogType logType = LogType.Info)
        {
            string filePath = Path.Combine(logDirectoryPath, LogFileName());

            //输出的日志结构 {"Module":"A", "Class":"B", "Method":"C", "Desc":"D", "TimeSpan":"E"}
            string logContent = LogHead(logType);
            StringBuilder log = new StringBuilder();
            log.Append("{");
            if (!string.IsNullOrEmpty(moduleName))
            {
                log.Append(string.Format("\"Module\":\"{0}\",", moduleName));
            }
            if (!string.IsNullOrEmpty(className))
            {
                log.Append(string.Format("\"Class\":\"{0}\",", className));
            }
            if (!string.IsNullOrEmpty(methodName))
            {
                log.Append(string.Format("\"Method\":\"{0}\",", methodName));
            }
            if (!string.IsNullOrEmpty(desc))
            {
                log.Append(string.Format("\"Desc\":\"{0}\",", desc));
            }

            // Comes last and has no trailing comma, which closes the commas that the optional
            // fields leave behind.
            log.Append(string.Format("\"TimeSpan\":\"{0}\"", timeSpan));
            log.Append("}");
            logContent = logContent + log.ToString();
            WirteLogFile(filePath, logContent);
            WriteConsole(logContent, logType);
        }

        static string LogHead(LogType logType)
        {
            // Gives "Log", the type name, then the local time as yyyy:MM:dd HH:mm:ss and a colon,
            // in front of the message.
            return string.Format("Log {0} {1}:", logType, DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), logType.ToString());
        }
        static void WirteLogFile(string logPath, string logContent)
        {
            // Checked on every write, so creating or deleting the marker file turns file logging
            // on or off while the app runs.
            if (!string.IsNullOrEmpty(logMarkFilePath) && File.Exists(logMarkFilePath))
            {
                if (!string.IsNullOrEmpty(logDirectoryPath) && !string.IsNullOrEmpty(logPath) && !string.IsNullOrEmpty(logContent))
                {
                    lock (locker)
                    {
                        try
                        {
                            // An existing file is appended to as UTF-8; otherwise the folder is
                            // created if needed and AppendText creates the file.
                            if (File.Exists(logPath))
                            {
                                using (StreamWriter sw = new StreamWriter(logPath, true, Encoding.UTF8))
                                {
                                    sw.WriteLine(logContent);
                                }
                            }
                            else
                            {
                                if (!Directory.Exists(logDirectoryPath))
                                {
                                    Directory.CreateDirectory(logDirectoryPath);
                                }

                                FileInfo tmpFile = new FileInfo(logPath);
                                using (StreamWriter sw = tmpFile.AppendText())
                                {
                                    sw.WriteLine(logContent);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Write failures go to the Unity console on every platform and are not
                            // rethrown.
                            Debug.LogError(e);
                        }
                    }
                }
            }
        }

        static void WriteConsole(string logContent, LogType logType)
        {
            if (isCanWriteConsole)
            {
                if (!string.IsNullOrEmpty(logContent))
                {
                    switch (logType)
                    {
                        case LogType.Info:
                            Debug.Log(logContent);
                            break;
                        case LogType.Warning:
                            Debug.LogWarning(logContent);
                            break;
                        case LogType.Error:
                            Debug.LogError(logContent);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 删除过期的日志文件
        /// </summary>
        static void DeleteOutdatedFile()
        {
            // Skipped when the folder is unset or does not exist.
            if (!string.IsNullOrEmpty(logDirectoryPath) && Directory.Exists(logDirectoryPath))
            {
                string[] filePaths = Directory.GetFiles(logDirectoryPath);
                if (filePaths != null)
                {
                    for (int i = 0; i < filePaths.Length; i++)
                    {
                        FileInfo tmpFile = new FileInfo(filePaths[i]);
                        // Age is measured from the file's creation time; Abs also counts a file
                        // dated more than that many days in the future as outdated.
                        if (Mathf.Abs((DateTime.Now - tmpFile.CreationTime).Days) > logMaxCacheDays)
                        {
                            try
                            {
                                tmpFile.Delete();
                            }
                            catch (Exception e)
                            {
                                // Goes through the normal error path, so it reaches the file only
                                // when the marker file exists.
                                LogError(e);
                            }
                        }
                    }
                }
            }
        }

        static string LogFileName()
        {
            // One file per day, named by the year, month and day digits followed by .log.
            return string.Format("{0}.log", DateTime.Now.ToString("yyyyMMdd"));
        }
    }
}
