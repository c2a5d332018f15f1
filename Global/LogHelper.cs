/*
 * Each message goes to the Unity console at its level, and is then appended to the day's file
 * under a lock. Until Initialize sets the directory and the marker path, both are empty, so lines
 * reach only the console. The message overloads and LogError pass text straight to Write; the
 * timing overloads first build a one-line JSON object by hand.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The editor's log: every line goes to the Unity console, and to one file a day (yyyyMMdd.log) in
/// the log directory while the marker file "log.config" is in the application's root. Files older
/// than the days kept are deleted by Initialize.
/// </summary>
public class LogHelper
{
    public enum LogType
    {
        Info,
        Warning,
        Error,
    }

    private const string LogMarkFile = "log.config";
    private static readonly object s_Locker = new object();
    private static string s_LogDirectoryPath = string.Empty;
    private static string s_LogMarkFilePath = string.Empty;
    /// <summary>
    /// Stays at 5 until Initialize gives another value.
    /// </summary>
    private static int s_LogMaxCacheDays = 5;

    public static void Initialize(string appRootDirPath, string logDirPath, int maxCacheDays)
    {
        s_LogDirectoryPath = logDirPath;
        s_LogMaxCacheDays = maxCacheDays;
        s_LogMarkFilePath = Path.Combine(appRootDirPath, LogMarkFile);
        // Old files are deleted only here, so a program that runs for days keeps its older files
        // until the next Initialize.
        DeleteOutdatedFiles();
    }

    public static string GetLogDirectory()
    {
        return s_LogDirectoryPath;
    }

    public static void Log(string message, LogType logType = LogType.Info)
    {
        Write(logType, message);
    }

    /// <summary>
    /// A timing line, as JSON: the module, class, method and description given, and the time span.
    /// </summary>
    public static void Log(string moduleName, string className, string methodName, string desc = null, float duration = 0f, LogType logType = LogType.Info)
    {
        float timeSpan = duration;
        StringBuilder json = new StringBuilder("{");
        AppendField(json, "Module", moduleName);
        AppendField(json, "Class", className);
        AppendField(json, "Method", methodName);
        AppendField(json, "Desc", desc);
        // AppendField leaves a trailing comma after each field, so TimeSpan must come last to
        // close the object: Log("M","C","F",null,1.5f) writes
        // {"Module":"M","Class":"C","Method":"F","TimeSpan":"1.5"}.
        json.AppendFormat("\"TimeSpan\":\"{0}\"}}", timeSpan);
        Write(logType, json.ToString());
    }

    /// <summary>A timing line of a class's method: the time it took since realtimeSinceStartup was taken, and a message.</summary>
    public static void Log(string className, string funcName, float realtimeSinceStartup, string message = null)
    {
        // The third argument is passed on unchanged as the duration, with no module.
        Log(null, className, funcName, message, realtimeSinceStartup);
    }

    public static void LogError(Exception e, string message = "")
    {
        Write(LogType.Error, string.Format("{0}\r\nTarget:{1},Message:{2}\r\n{3}", message, e.Source, e.Message, e.StackTrace));
    }

    public static void LogError(string message)
    {
        Write(LogType.Error, message);
    }

    private static void AppendField(StringBuilder json, string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // Null or empty values are left out, so their keys do not appear.
            json.AppendFormat("\"{0}\":\"{1}\",", name, value);
        }
    }

    private static void Write(LogType logType, string message)
    {
        string line = string.Format("Log {0} {1}:{2}", logType, DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss"), message);
        switch (logType)
        {
            case LogType.Error:
                Debug.LogError(line);
                break;
            case LogType.Warning:
                Debug.LogWarning(line);
                break;
            default:
                Debug.Log(line);
                break;
        }
        // The console has already received the line, so a missing directory or marker only skips
        // the file.
        if (string.IsNullOrEmpty(s_LogDirectoryPath) || !File.Exists(s_LogMarkFilePath))
        {
            return;
        }
        // The lock keeps appends from several threads from overlapping in the same file.
        lock (s_Locker)
        {
            try
            {
                Directory.CreateDirectory(s_LogDirectoryPath);
                // The date in the file name is read again on every write, so lines logged after
                // midnight go to the next day's file.
                File.AppendAllText(Path.Combine(s_LogDirectoryPath, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
            }
            catch (Exception e)
            {
                // Debug.LogError is used instead of LogError so that a failing write cannot call
                // Write again.
                Debug.LogError(e);
            }
        }
    }

    private static void DeleteOutdatedFiles()
    {
        if (string.IsNullOrEmpty(s_LogDirectoryPath) || !Directory.Exists(s_LogDirectoryPath))
        {
            return;
        }
        foreach (string path in Directory.GetFiles(s_LogDirectoryPath))
        {
            FileInfo file = new FileInfo(path);
            // Days counts whole days, rounded down. With 5 days kept, a file created 5 days and 23
            // hours ago stays, and one created 6 days ago is deleted.
            if ((DateTime.Now - file.CreationTime).Days > s_LogMaxCacheDays)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    LogError(e);
                }
            }
        }
    }
}
