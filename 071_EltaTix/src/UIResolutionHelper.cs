using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using EltaTix;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
/// <summary>
/// Holds no state or behaviour.
/// </summary>
public class UIResolutionHelper
{
    public UIResolutionHelper()
    {
    }

    /// <summary>
    /// A UI length designed for a screen referenceWidth pixels wide, for the width of the screen the window is on.
    /// </summary>
    public static float CalUILengthByRes(System.IntPtr windowHandle, float length, float referenceWidth)
    {
        return length * SylaTec.ScreenResolutionHelper.ScreenWidth / referenceWidth;
    }

    /// <summary>
    /// The width/height ratio of the screen the window is on (16:9 gives about 1.78).
    /// </summary>
    public static float GetResWidthNHeightRatio(System.IntPtr windowHandle)
    {
        return (float)SylaTec.ScreenResolutionHelper.ScreenWidth / SylaTec.ScreenResolutionHelper.ScreenHeight;
    }
}
}
