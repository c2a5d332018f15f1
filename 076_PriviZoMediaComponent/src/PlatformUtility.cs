/*
 * Static platform checks read from Unity's Application; the loaders use these to choose DevIL on
 * Windows and WWW elsewhere.
 */
using UnityEngine;

namespace PriviZo.MediaComponent
{
    class PlatformUtility
    {
        public static bool IsMobile
        {
            get
            {
                return Application.isMobilePlatform;
            }
        }

        public static bool IsAndroid
        {
            get
            {
                return Application.platform == RuntimePlatform.Android;
            }
        }

        /// <summary>
        /// Counts the Windows editor as well as the Windows player.
        /// </summary>
        public static bool IsWindows
        {
            get
            {
                return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
            }
        }
    }
}
