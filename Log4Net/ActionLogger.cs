/*
 * Sends the agent system's info, warning and error messages to Unity's Debug.Log, LogWarning and
 * LogError. string.Format runs only when arguments are given, so a message passed without
 * arguments may hold literal braces.
 */
using UnityEngine;

namespace Log4Net
{
    /// <summary>
    /// The agent system's log: messages with format arguments to Unity's log.
    /// </summary>
    public static class ActionLogger
    {
        public static void Info(string format, params object[] args)
        {
            Debug.Log(Format(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            Debug.LogWarning(Format(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
