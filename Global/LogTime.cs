using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Start-up timing: StartRecord and EndRecord time a step (they nest, per thread), and each
/// finished step is kept, with its time in seconds, in RecordInfo (DlgLogTime shows them) and logged.
/// </summary>
public static class LogTime
{
    [System.ThreadStatic]
    private static Stack<KeyValuePair<string, long>> s_Open;
    private static readonly List<KeyValuePair<string, float>> s_Records = new List<KeyValuePair<string, float>>();

    /// <summary>
    /// The finished steps in the order they ended.
    /// </summary>
    public static KeyValuePair<string, float>[] RecordInfo
    {
        get
        {
            lock (s_Records)
            {
                return s_Records.ToArray();
            }
        }
    }

    public static void StartRecord(string name)
    {
        if (s_Open == null)
        {
            s_Open = new Stack<KeyValuePair<string, long>>();
        }
        s_Open.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp()));
    }

    /// <summary>
    /// Ends the step this thread started last.
    /// </summary>
    public static void EndRecord()
    {
        if (s_Open == null || s_Open.Count == 0)
        {
            return;
        }
        KeyValuePair<string, long> step = s_Open.Pop();
        Log(step.Key, (float)(Stopwatch.GetTimestamp() - step.Value) / Stopwatch.Frequency);
    }

    /// <summary>
    /// Keeps the time since the program started under this name.
    /// </summary>
    public static void LogSinceStartup(string name)
    {
        Log(name, UnityEngine.Time.realtimeSinceStartup);
    }

    public static void Log(string name, float seconds)
    {
        lock (s_Records)
        {
            s_Records.Add(new KeyValuePair<string, float>(name, seconds));
        }
        LogHelper.Log(string.Format("LogTime {0}: {1:f5}s", name, seconds));
    }
}
