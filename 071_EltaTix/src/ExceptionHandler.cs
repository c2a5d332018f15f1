/*
 * Between Start and Stop, subscribes to Unity's log callback and forwards only entries of type
 * Exception, with their stack trace, to LogHelper as errors.
 */
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Catches the exceptions Unity logs while the editor runs and writes them to the program's log.
    /// </summary>
    public static class ExceptionHandler
    {
        private static bool started;

        public static void Start()
        {
            // The flag keeps a second Start from subscribing again, which would log each exception
            // twice.
            if (!started)
            {
                Application.logMessageReceived += OnLogMessageReceived;
                started = true;
            }
        }

        public static void Stop()
        {
            // Calling Stop without Start does nothing.
            if (started)
            {
                Application.logMessageReceived -= OnLogMessageReceived;
                started = false;
            }
        }

        private static void OnLogMessageReceived(string condition, string stackTrace, UnityEngine.LogType type)
        {
            if (type == UnityEngine.LogType.Exception)
            {
                LogHelper.Log(string.Format("Exception: {0}\r\n{1}", condition, stackTrace), LogHelper.LogType.Error);
            }
        }
    }
}
