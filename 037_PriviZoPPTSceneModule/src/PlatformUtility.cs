/*
 * Reports the running platform from Application.platform, and IsWindows counts both the Windows
 * editor and the Windows player.
 */
using UnityEngine;
namespace PriviZo.PPTSceneModule
{
    /// <summary>
    /// 平台判断
    /// </summary>
    internal class PlatformUtility
    {
        public static bool IsAndroid => Application.platform == RuntimePlatform.Android;
        public static bool IsiOS => Application.platform == RuntimePlatform.IPhonePlayer;
        public static bool IsWindows => Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer;

    }
}
