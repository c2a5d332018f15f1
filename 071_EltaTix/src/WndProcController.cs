/*
 * Routes native window messages and minimize or restore notifications into managed code. Copy-data
 * handlers are kept in a static table keyed by their ExUserID. OnWinProc reads a WM_COPYDATA
 * message's dwData as the key and passes the marshalled structure to the matching handler. When no
 * key matches, it falls back to the handler under key 1000 if one exists. Close and destroy
 * messages are only logged. The minimize and restore callbacks raise OnMinWindowEvent with true
 * and false respectively.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ND3DPPTCommon;

namespace EltaTix
{
public class WndProcController
{
    /// <summary>
    /// Created lazily with no locking. The handler table and the minimize event are static, so
    /// every instance shares them.
    /// </summary>
    private static WndProcController _instace;
    public static WndProcController Instance
    {
        get
        {
            if (_instace == null)
            {
                _instace = new WndProcController();
            }
            return _instace;
        }
    }

    private static Hashtable _copyDataHandlerTB = new Hashtable();

    public static event Action<bool> OnMinWindowEvent;

    public void AddCopyDataHandler(IWndCopyDataHandler handler)
    {
        // A handler whose ExUserID is already registered is ignored, so the first one registered
        // keeps that id.
        if(_copyDataHandlerTB != null && !_copyDataHandlerTB.ContainsKey(handler.ExUserID))
        {
            _copyDataHandlerTB.Add(handler.ExUserID, handler);
        }
    }

    public void Release()
    {
        if(_copyDataHandlerTB != null)
        {
            // Each handler releases its own resources, but the entries stay in the table
            // afterwards.
            foreach(int key in _copyDataHandlerTB.Keys)
            {
                (_copyDataHandlerTB[key] as IWndCopyDataHandler).Release();
            }
        }
    }

    /// <summary>
    /// WndProc 回调
    /// </summary>
    /// <returns></returns>
    public static bool OnWinProc(uint message, IntPtr wParam, IntPtr lParam)
    {
        bool b = true;
        if (message == WindowsAPI.WM_COPYDATA)
        {

            try
            {
                COPYDATASTRUCT dataStruct;
                dataStruct = new COPYDATASTRUCT();
                dataStruct = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                // dwData selects the handler. For example, a dwData of 5 looks up key 5, and if
                // that is absent and key 1000 exists, the handler under 1000 runs with id 5.
                int exUserID = (int)dataStruct.dwData;
                if(_copyDataHandlerTB != null && _copyDataHandlerTB.ContainsKey(exUserID))
                {
                    (_copyDataHandlerTB[exUserID] as IWndCopyDataHandler)?.Excute(exUserID, dataStruct);
                }
                else if (_copyDataHandlerTB.ContainsKey(1000)) //在ID未知或未注册时针对企业版启动器通信进行回调通知
                {
                    (_copyDataHandlerTB[1000] as IWndCopyDataHandler)?.Excute(exUserID, dataStruct);
                }
            }
            catch (Exception e)
            {
                // Marshalling or handler errors are logged and swallowed, so the message still
                // returns true.
                LogHelper.LogError(e, "");
            }
        }
        else if (message == Win32Tools.WM_CLOSE)
        {
            LogHelper.Log(string.Format("WM_CLOSE"));
        }
        else if (message == Win32Tools.WM_DESTROY)
        {
            LogHelper.Log(string.Format("WM_DESTROY"));
        }
        // b is never changed above, so every message returns true.
        return b;
    }

    /// <summary>
    /// 窗口最小化回调
    /// </summary>
    public static int OnWinMiniSizeProc()
    {
        int isEngine = 1;
        if(OnMinWindowEvent != null)
        {
            OnMinWindowEvent(true);
        }

        // Returns 1 whether or not anyone is subscribed to OnMinWindowEvent.
        return isEngine;
    }

    /// <summary>
    /// 窗口还原回调 先最小化后再次点击最小化
    /// </summary>
    public static int OnWinRestroreProc()
    {
        int isEngine = 1;
        if(OnMinWindowEvent != null)
        {
            // false marks a restore, and OnWinMiniSizeProc sends true for a minimize, so one event
            // covers both transitions.
            OnMinWindowEvent(false);
        }

        return isEngine;
    }
}
}
