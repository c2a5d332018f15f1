/*
 * Writes log lines to the Unity console with a fixed component prefix. The prefix is wrapped in a
 * rich-text color tag chosen by the log level.
 */
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// 日志打印
    /// </summary>
    class MyDebug
    {
        private const string ComponentName = "[ResFactory]";

        public static void Log(string log, LogType logType = LogType.NONE)
        {
            // Only ERROR goes through Debug.LogError. NONE and WARRNING both use Debug.Log and
            // differ only in the prefix color. Any other value writes nothing.
            switch (logType)
            {
                case LogType.NONE:
                    {
                        log = string.Format("<color=white>{0} :</color> [{1}]", ComponentName, log);
                        Debug.Log(log);
                        break;
                    }
                case LogType.WARRNING:
                    {
                        log = string.Format("<color=yellow>{0} :</color> [{1}]", ComponentName, log);
                        Debug.Log(log);
                        break;
                    }
                case LogType.ERROR:
                    {
                        log = string.Format("<color=red>{0} :</color> [{1}]", ComponentName, log);
                        Debug.LogError(log);
                        break;

                    }
            }
        }
    }

}
