/*
 * Static logging front end that passes messages to LogHelper at Info, Warning or Error level. The
 * Format variants build the text with string.Format first. The object variants call ToString, so
 * msg must not be null.
 */
namespace PriviZo.PPTParseRender
{
    class PLog
    {
        public static void Log(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Info);
        }

        public static void LogFormat(string msg, params object[] args)
        {
            // A format string that refers to more args than are given throws FormatException
            // before anything is logged.
            LogHelper.Log(string.Format(msg, args), LogHelper.LogType.Info);
        }

        public static void LogWarning(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Warning);
        }

        public static void LogWarningFormat(string msg, params object[] args)
        {
            LogHelper.Log(string.Format(msg, args), LogHelper.LogType.Warning);
        }

        public static void LogError(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Error);
        }

        public static void LogErrorFormat(string msg, params object[] args)
        {
            LogHelper.Log(string.Format(msg, args), LogHelper.LogType.Error);
        }
    }
}
