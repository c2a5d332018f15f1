// The 3D text engine's own log (its missing file, written from its callers): its messages to the program's listener
// (the editor's AppManager subscribes to Callback), else through the program's LogHelper.
using System;

namespace PriviZo.FlyingText3D
{
    internal class Log
    {
        public enum LogType
        {
            Info,
            Warning,
            Debug,
        }

        public static event Action<LogType, string> Callback;

        public static void LogInfo(object msg)
        {
            if (Callback != null)
                Callback(LogType.Info, msg.ToString());
            else
                LogHelper.Log(msg.ToString(), LogHelper.LogType.Info);
        }

        public static void LogWarning(object msg)
        {
            if (Callback != null)
                Callback(LogType.Warning, msg.ToString());
            else
                LogHelper.Log(msg.ToString(), LogHelper.LogType.Warning);
        }

        public static void LogError(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Error);
        }
    }
}
