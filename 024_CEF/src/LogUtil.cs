using UnityEngine;

namespace CEF
{
    /// <summary>
    /// The web plug-in's own log: its lines go to the Unity log while active (WebPluginMgr.logActive).
    /// </summary>
    internal static class LogUtil
    {
        public static bool active = true;

        public static void Info(string message)
        {
            if (active)
            {
                Debug.Log("[CEF] " + message);
            }
        }
    }
}
