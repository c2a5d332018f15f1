/*
 * Polls the Windows monitor list from a Unity component and pushes changes into the
 * MonitorSetControl singleton. Update waits four frames, then calls CheckMonitor every frame.
 * CheckMonitor asks user32 to enumerate monitors, and the callback builds a fresh ScreenInfo list
 * and count while noting whether the primary monitor's handle has moved. The singleton's display
 * list is replaced, window indices are recomputed and the new count is stored only when the count
 * differs from the singleton's stored count, or when the primary changed.
 */
using SylaTec;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace EltaTix
{
    public class MainMonitorCheck : MonoBehaviour
    {
        bool fistCheck = true;
        /// <summary>
        /// Set by the enumeration callback when the primary monitor's handle differs from the one
        /// stored in the singleton. It is cleared only after indices are recomputed in Play state.
        /// </summary>
        bool isChangeMainScreen = false;
        bool isEnumEnd = true;
        int displayNum = 0;
        List<MonitorMsgHandler.ScreenInfo> listDisplayInfo = new List<MonitorMsgHandler.ScreenInfo>();

        /// <summary>
        /// Held in a field so the delegate handed to native code stays referenced for the whole
        /// enumeration.
        /// </summary>
        MonitorMsgHandler.OnDeleMonitorEnumProc enumDisplayMonitors = null;

        /// <summary>
        /// Frames to wait before the first poll. It counts down once per Update and then stays at
        /// zero, so the check runs every frame afterwards.
        /// </summary>
        int _delayFrameCount = 4;
        void Update()
        {
            if (_delayFrameCount == 0)
            {
                CheckMonitor();
            }
            else
            {
                _delayFrameCount--;
            }
        }
        /// <summary>
        /// Forces a check now if the start-up delay is still counting, and zeroes it so Update
        /// polls from the next frame on. Once the delay has passed it does nothing, because Update
        /// already polls.
        /// </summary>
        public void CheckImmediately()
        {
            if (_delayFrameCount > 0)
            {
                _delayFrameCount = 0;
                CheckMonitor();
            }
        }
        void CheckMonitor()
        {
            if (isEnumEnd)
            {
                displayNum = 0;
                enumDisplayMonitors = OnDisplayScreenInfoCallback;
                // EnumDisplayMonitors runs the callback once per monitor before it returns, so
                // displayNum and listDisplayInfo hold the full set afterwards. A nonzero result
                // means the enumeration succeeded.
                int flag = MonitorMsgHandler.EnumDisplayMonitors(0, 0, enumDisplayMonitors, 0);
                if (flag!= 0)
                {
                    isEnumEnd = true;
                    // Reading DisplayNum while the singleton's count is zero may ask this
                    // component for an immediate check. That call does no work here, because the
                    // delay is already zero or the singleton's isCheck guard is set.
                    if (isChangeMainScreen || displayNum != MonitorSetControl.Instance.DisplayNum)
                    {
                        //先重置显示器集合信息
                        MonitorSetControl.Instance.ListDisplayInfo.Clear();
                        // The singleton's list is emptied and refilled rather than replaced, so
                        // code holding a reference to it sees the new entries.
                        foreach (var displayItem in listDisplayInfo)
                        {
                            MonitorSetControl.Instance.ListDisplayInfo.Add(displayItem);
                        }
                        // A primary-monitor change is applied only in Play state. Outside Play the
                        // flag stays set, and the list is copied again on every poll until it is
                        // applied.
                        if (isChangeMainScreen && PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                        {

                            MonitorSetControl.Instance.SetWinowIndexInfo();
                            isChangeMainScreen = false;
                        }

                        if (displayNum != MonitorSetControl.Instance.DisplayNum)
                        {
                            // The saved main monitor choice is restored when more than one
                            // monitor is present, otherwise it is reset to 0.
                            if (displayNum > 0)
                            {
                                // Runs before DisplayNum is stored, while displayNum is still the
                                // fresh count, so CurrentMainMonitor's setter recomputes window
                                // indices against the list copied above.
                                EnumMonitorEnd();
                            }

                            // The setter reaches OnDisplayNumChanged only when the value differs
                            // from the stored count.
                            MonitorSetControl.Instance.DisplayNum = displayNum;
                            LogHelper.Log(string.Format("Cls:MainMonitorCheck Func:Update  DisplayInfoNum:{0}",
                            MonitorSetControl.Instance.ListDisplayInfo.Count), LogHelper.LogType.Info);
                        }
                    }
                    // Reset so the next enumeration starts counting from zero.
                    displayNum = 0;
                    listDisplayInfo.Clear();
                }
                else
                {
                    // Discard any partial results and try again on the next poll.
                    listDisplayInfo.Clear();
                    isEnumEnd = true;
                }
            }
        }
        /// <summary>
        /// Called by user32 once per monitor. It turns the monitor rectangle into size and position
        /// (Left 1920 and Right 3840 give width 1920) and records the primary monitor in the
        /// singleton. Returns 1 when the monitor was read, and -1 when GetMonitorInfo fails or an
        /// exception is logged.
        /// </summary>
        int OnDisplayScreenInfoCallback(IntPtr hMonitor, int hdcMonitor, MonitorMsgHandler.RECT lprcMonitor, int dwData)
        {
            int result = -1;
            MonitorMsgHandler.MONITORINFOEX monitorInfoEX = default(MonitorMsgHandler.MONITORINFOEX);
            monitorInfoEX.cbSize = Marshal.SizeOf(typeof(MonitorMsgHandler.MONITORINFOEX));
            try
            {
                if (MonitorMsgHandler.GetMonitorInfo(hMonitor, out monitorInfoEX))
                {
                    MonitorMsgHandler.ScreenInfo screenInfo = new MonitorMsgHandler.ScreenInfo();
                    // Flag value 1 is the Win32 primary-monitor bit.
                    screenInfo.isMainScreen = (monitorInfoEX.dwFlags == 1 ? true : false);
                    screenInfo.windowHdc = hMonitor;
                    screenInfo.screenWidth = monitorInfoEX.rcMonitor.Right - monitorInfoEX.rcMonitor.Left;
                    screenInfo.screenHeight = monitorInfoEX.rcMonitor.Bottom - monitorInfoEX.rcMonitor.Top;
                    screenInfo.screenLeft = monitorInfoEX.rcMonitor.Left;
                    screenInfo.screenTop = monitorInfoEX.rcMonitor.Top;
                    listDisplayInfo.Add(screenInfo);
                    if (screenInfo.isMainScreen)
                    {
                        // The first primary seen is stored without marking a change. After that,
                        // only a different handle counts as a change.
                        if (MonitorSetControl.Instance.MainMonitorInfo != null)
                        {
                            if (screenInfo.windowHdc != MonitorSetControl.Instance.MainMonitorInfo.windowHdc)
                            {
                                MonitorSetControl.Instance.MainMonitorInfo = screenInfo;
                                isChangeMainScreen = true;
                            }
                        }
                        else
                        {
                            MonitorSetControl.Instance.MainMonitorInfo = screenInfo;
                        }
                    }
                    displayNum++;
                    result = 1;
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("cls:MainMonitorCheck func:OnEnumDisplayMonitors Exeption:{0}", ex));
            }
            return -1;
        }

        /// <summary>
        /// Picks the main monitor index after the count changed: 0 with fewer than two monitors,
        /// otherwise the value SetWinowIndexInfo saved under "currentMainMonitor", or 0 if none is
        /// saved. In Play state with two or more monitors, the presenter-mode configuration is read
        /// again.
        /// </summary>
        void EnumMonitorEnd()
        {
            if (displayNum < 2)
            {
                MonitorSetControl.Instance.CurrentMainMonitor = 0;
            }
            else
            {
                if (PlayerPrefs.HasKey("currentMainMonitor"))
                {
                    MonitorSetControl.Instance.CurrentMainMonitor = PlayerPrefs.GetInt("currentMainMonitor");
                }
                else
                {
                    MonitorSetControl.Instance.CurrentMainMonitor = 0;
                }
                if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    PresenterViewController.Instance.ReadPresenterModeConfig();
                }
            }
        }
    }
}
