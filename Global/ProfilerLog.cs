using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Times an editing operation: EndRecord logs the time since the matching StartRecord (they nest).
/// </summary>
public static class ProfilerLog
{
    private static readonly Stack<KeyValuePair<string, long>> s_Open = new Stack<KeyValuePair<string, long>>();

    public static void StartRecord(string name)
    {
        s_Open.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp()));
    }

    public static void EndRecord()
    {
        if (s_Open.Count == 0)
        {
            return;
        }
        KeyValuePair<string, long> operation = s_Open.Pop();
        LogHelper.Log(string.Format("ProfilerLog {0}: {1:f1}ms", operation.Key, (Stopwatch.GetTimestamp() - operation.Value) * 1000.0 / Stopwatch.Frequency));
    }
}
