using UnityEngine;

/// <summary>
/// The platform the program runs on, from Application.platform (Windows counts the editor too).
/// </summary>
public static class PlatformUtility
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
        get { return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer; }
    }
}
