/*
 * Message numbers for notifications from the browser side, partly in Win32 window-message
 * numbering.
 */
using UnityEngine;

namespace CEF
{
    public enum NotifyMsg
    {
        MSG_CEFINFO = 8,
        MSG_URLCHANGE = 30001,
        MSG_URLFAILED = 30002,
        MSG_URLPOPUP = 30003,
        MSG_PLAYERLOADED = 30004,
        MSG_CEFLOADED = 30005,
        /// <summary>
        /// 1024 is the Win32 WM_USER base, so this value and the next two are WM_USER, WM_USER+1
        /// and WM_USER+2.
        /// </summary>
        MSG_QUESTION_ACTION = 1024,
        MSG_CEFCURSORCHANGE = 1025, //cef中onCursorChange的消息
        MSG_CEFOSRPARENTHWND = 1026,// 从cef获取其在渲染的父窗体句柄
        MSG_EFINVOKEMETHODPPT = 40001,// 调用Ppt客户端的方法，Message获取WParam 方法Id，参数在Lparam
        /// <summary>
        /// 74 is the Win32 WM_COPYDATA message, whose payload uses the COPYDATASTRUCT layout
        /// declared in this namespace.
        /// </summary>
        MSG_COPYDATA = 74,
        MSG_CEF_INVOKE = 40003,
        MSG_CEF_URLPROTOCOL = 40005,
        MSG_CEF_LOADING_STATE = 40006,
        MSG_CEF_GETSOURCE = 50003,
        MSG_CEF_GETTEXT = 50004,
    }
}
