/*
 * Exposes input queries as static members that forward to delegate fields set elsewhere. Each
 * member checks its delegate first and returns a neutral value (false, 0, a zero vector, null or
 * an empty array) when the delegate is unassigned, so input reads as idle until a provider is
 * plugged in. The delegates are the only shared state. The three-finger down and up queries are
 * one-shot: after a read, a coroutine clears the delegate, so a provider must assign it again for
 * each event.
 */
using System;
using UnityEngine;
using VLPaint.Common;
using VLPaint.PelmeNo;

/// <summary>
/// Groups a set of touches with the DeviceType that produced them.
/// </summary>
public class VLTouch
{
    public DeviceType type;
    public Touch[] touchs;
}

public class GarraTec
{
    public static Func<bool> anyKeyCallBack;
    public static bool anyKey {
        get
        {
            if(anyKeyCallBack == null)
            {
                return false;
            }
            return anyKeyCallBack();
        }
    }

    public static Func<bool> anyKeyDownCallBack;
    public static bool anyKeyDown {
        get
        {
            if (anyKeyDownCallBack == null)
            {
                return false;
            }
            return anyKeyDownCallBack();
        }
    }

    /// <summary>
    /// Reading and writing use separate delegates, so the getter can work while writes are silently
    /// dropped, or the reverse.
    /// </summary>
    public static Func<Vector2> getCompositionCursorPos;
    public static Action<Vector2> setCompositionCursorPos;
    public static Vector2 compositionCursorPos {
        get
        {
            if (getCompositionCursorPos == null)
            {
                return Vector2.zero;
            }
            return getCompositionCursorPos();
        }
        set
        {
            if (setCompositionCursorPos == null)
            {
                return;
            }
            setCompositionCursorPos(value);
        }
    }

    public static Func<Vector3> mousePositionCallBack;
    public static Vector3 ScreenPointPosition
    {
        get
        {
            if(mousePositionCallBack == null)
            {
                return Vector3.zero;
            }
            return mousePositionCallBack();
        }
    }
    /// <summary>
    /// Returns null rather than an empty string when unassigned, so callers that concatenate or
    /// read Length must handle null; inputString below behaves the same.
    /// </summary>
    public static Func<string> compositionStringCallBack;
    public static string compositionString {
        get
        {
            if (compositionStringCallBack == null)
            {
                return null;
            }
            return compositionStringCallBack();
        }
    }
    public static Func<string> inputStringCallBack;
    public static string inputString {
        get
        {
            if (inputStringCallBack == null)
            {
                return null;
            }
            return inputStringCallBack();
        }
    }

    /// <summary>
    /// Alias for ScreenPointPosition, so it also comes from mousePositionCallBack and is
    /// Vector3.zero when that is unassigned.
    /// </summary>
    public static Vector3 mousePosition
    {
        get
        {
            return ScreenPointPosition;
        }
    }
    public static Func<bool> mousePresentCallBack;
    public static bool mousePresent
    {
        get
        {
            if(mousePresentCallBack == null)
            {
                return false;
            }
            return mousePresentCallBack();
        }
    }

    /// <summary>
    /// touchCount and touches use separate delegates, so with only one assigned the count can be
    /// nonzero while the array is empty, or the reverse.
    /// </summary>
    public static Func<int> touchCountCallBack;
    public static int touchCount {
        get
        {
            if (touchCountCallBack == null)
            {
                return 0;
            }
            return touchCountCallBack();
        }
    }
    public static Func<Touch[]> touchesCallBack;
    public static Touch[] touches {
        get
        {
            if (touchesCallBack == null)
            {
                // A new empty array is allocated on every read while unassigned, so callers can
                // loop over the result without a null check.
                return new Touch[0];
            }
            return touchesCallBack();
        }
    }

    public static Func<int, Vector2> touchPositionCallBack;
    /// <summary>
    /// The index goes to the provider unchecked; with no provider every index gives Vector2.zero.
    /// </summary>
    public static Vector2 GetTouchPosition(int nIndex)
    {
        if(touchPositionCallBack == null)
        {
            return Vector2.zero;
        }

        return touchPositionCallBack(nIndex);
    }

    public static Func<bool> touchSupportedCallBack;
    /// <summary>
    /// Touch and multi-touch support both read as false until a provider is assigned; the
    /// multiTouchEnabled setter is a no-op until then.
    /// </summary>
    public static bool touchSupported
    {
        get
        {
            if (touchSupportedCallBack == null)
            {
                return false;
            }
            return touchSupportedCallBack();
        }
    }

    public static Func<bool> getMultiTouchEnabledCallBack;
    public static Action<bool> setMultiTouchEnabledCallBack;
    public static bool multiTouchEnabled
    {
        get
        {
            if (getMultiTouchEnabledCallBack == null)
            {
                return false;
            }
            return getMultiTouchEnabledCallBack();
        }
        set
        {
            if (setMultiTouchEnabledCallBack == null)
            {
                return;
            }
            setMultiTouchEnabledCallBack(value);
        }
    }

    public static Func<string, float> getAxisCallBack;
    public static float GetAxis(string axisName)
    {
        if (getAxisCallBack == null)
        {
            return 0;
        }

        return getAxisCallBack(axisName);
    }

    public static Func<string, float> getAxisRawCallBack;
    public static float GetAxisRaw(string axisName)
    {
        if (getAxisRawCallBack == null)
        {
            return 0;
        }

        return getAxisRawCallBack(axisName);
    }

    public static Func<string, bool> getButtonCallBack;
    public static bool GetButton(string buttonName)
    {
        if(getButtonCallBack == null)
        {
            return false;
        }

        return getButtonCallBack(buttonName);
    }

    public static Func<string, bool> getButtonDownCallBack;
    public static bool GetButtonDown(string buttonName)
    {
        if (getButtonDownCallBack == null)
        {
            return false;
        }

        return getButtonDownCallBack(buttonName);
    }

    public static Func<string, bool> getButtonUpCallBack;
    public static bool GetButtonUp(string buttonName)
    {
        if (getButtonUpCallBack == null)
        {
            return false;
        }

        return getButtonUpCallBack(buttonName);
    }

    public static Func<string, bool> getKeyByString;
    public static bool GetKey(string keyName)
    {
        if(getKeyByString == null)
        {
            return false;
        }

        return getKeyByString(keyName);
    }

    public static Func<int, bool> getMouseButton;
    public static bool GetMouseButton(int button)
    {
        if(getMouseButton == null)
        {
            return false;
        }

        return getMouseButton(button);
    }

    public static Func<int, bool> getMouseButtonDown;
    public static bool GetMouseButtonDown(int button)
    {
        if (getMouseButtonDown == null)
        {
            return false;
        }

        return getMouseButtonDown(button);
    }

    public static Func<int, bool> getMouseButtonUp;
    public static bool GetMouseButtonUp(int button)
    {
        if (getMouseButtonUp == null)
        {
            return false;
        }

        return getMouseButtonUp(button);
    }

    public static Action resetInputAxes;
    public static void ResetInputAxes()
    {
        if(resetInputAxes == null)
        {
            return;
        }

        resetInputAxes();
    }

    /// <summary>
    /// Unlike touches, this returns null, not an empty array, when no provider is set.
    /// </summary>
    public static Func<string[]> getJoystickNames;
    public static string[] GetJoystickNames()
    {
        if (getJoystickNames == null)
        {
            return null;
        }

        return getJoystickNames();
    }

    public static Func<bool> isPointerOverUI;
    
    /// <summary>
    /// Defaults to false, so with no provider the pointer is treated as being over the scene rather
    /// than over UI.
    /// </summary>
    public static bool IsPointerOverUI()
    {
        if(isPointerOverUI == null)
        {
            return false;
        }

        return isPointerOverUI();
    }

    public static Func<Vector3,bool> isPointerOverUIByVec3;
    public static bool IsPointerOverUIByVec3(Vector3 touchPosition)
    {
        if (isPointerOverUIByVec3 == null)
        {
            return false;
        }

        return isPointerOverUIByVec3(touchPosition);
    }

    public static Func<bool> getThreeFingerDown;
    /// <summary>
    /// One-shot read: the value is taken and a coroutine is started to clear the delegate. Repeated
    /// calls before it clears all see the provider's value, and each one starts another clearing
    /// coroutine.
    /// </summary>
    public static bool GetThreeFingerDown()
    {
        bool value = false;
        if (getThreeFingerDown != null)
        {
            value = getThreeFingerDown();
            VLCoroutineManager.StartCoroutine(ThreeFingerDownFinish());
        }

        return value;
    }

    /// <summary>
    /// Yields once before clearing, so reads made before the coroutine resumes still reach the
    /// provider.
    /// </summary>
    static System.Collections.IEnumerator ThreeFingerDownFinish()
    {
        yield return null;
        getThreeFingerDown = null;
    }

    public static Func<bool> getThreeFingerUp;
    public static bool GetThreeFingerUp()
    {
        bool value = false;
        if (getThreeFingerUp != null)
        {
            value = getThreeFingerUp();
            VLCoroutineManager.StartCoroutine(ThreeFingerUpFinish());
        }

        return value;
    }

    static System.Collections.IEnumerator ThreeFingerUpFinish()
    {
        yield return null;
        getThreeFingerUp = null;
    }

    public static Func<bool> getThreeFinger;
    /// <summary>
    /// Unlike the down and up queries, this delegate is never cleared after a read.
    /// </summary>
    public static bool GetThreeFinger()
    {
        if (getThreeFinger == null)
        {
            return false;
        }

        return getThreeFinger();
    }

    public static Func<Vector3> getThreeFingerPos;
    public static Vector3 GetThreeFingerPos()
    {
        if (getThreeFingerPos == null)
        {
            return Vector3.zero;
        }

        return getThreeFingerPos();
    }

    public static void Init()
    {
    }
}
