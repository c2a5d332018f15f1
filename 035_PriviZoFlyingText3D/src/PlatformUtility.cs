/*
 * Static shorthands over Unity's Application platform information. IsWindows is true in both the
 * Windows editor and the Windows player, and IsMobile simply forwards
 * Application.isMobilePlatform.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class PlatformUtility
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

        public static bool IsWindows
        {
            get
            {
                return (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer);
            }
        }
    }
}
