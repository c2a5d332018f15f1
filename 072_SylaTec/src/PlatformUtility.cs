/*
 * Static shortcuts for checking which Unity platform is running.
 */
using UnityEngine;

namespace SylaTec
{
    public class PlatformUtility
    {
        public static bool IsMobile
        {
            get { return Application.isMobilePlatform; }
        }

        public static bool IsAndroid
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        public static bool IsWindows
        {
            // True in the Windows editor as well as in a Windows player build.
            get { return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer; }
        }
    }
}
