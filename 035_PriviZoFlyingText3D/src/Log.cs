// The 3D text engine's own log (its missing file, written from its callers): its messages through the program's LogHelper.
namespace PriviZo.FlyingText3D
{
    internal class Log
    {
        public static void LogInfo(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Info);
        }

        public static void LogWarning(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Warning);
        }

        public static void LogError(object msg)
        {
            LogHelper.Log(msg.ToString(), LogHelper.LogType.Error);
        }
    }
}
