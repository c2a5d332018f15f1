using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// The build-role trace log.
    /// </summary>
    public static class EditorLog
    {
        public static void Log(string msg)
        {
            Debug.Log(msg);
        }
    }
}
