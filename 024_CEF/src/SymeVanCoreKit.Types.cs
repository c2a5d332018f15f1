using System;
using System.Runtime.InteropServices;

namespace CEF
{
    /// <summary>
    /// Called from native code, so it uses StdCall; keep the delegate alive while it is registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void WindowMessageProcCallback(uint message, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// The numbers are passed to native code as-is.
    /// </summary>
    enum Mouse_Button
    {
        None = -1,
        Left = 0,
        Middle = 1,
        Right = 2,
    }

    public delegate void OnProcessStartupDelegate();

    public enum ResponseAct
    {
        /// <summary>
        /// Starts at zero and goes up by one in declared order, so adding entries in the middle
        /// changes the numbers of those after them.
        /// </summary>
        UrlLoaded = 0,
        UrlChange,
        QuestionAction,
        UrlPopup,
        UpdateLoadingState, // 参数 是 true或者false 表示刷新完毕 , 加载中
        Invoke, //有时网站Api会通过URL传递参数回来，用这个事件得到，如.net Callback();php index?state=1.
        Close, // the page was closed (EvvoTix.CefHelper.NdrWebUIComponent hides its loading mark)
        POST, // the page posted a form (EvvoTix.ItemCefWeb and ItemCefWordCard then ask for its text)
    }
}
