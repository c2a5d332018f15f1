/*
 * Delegate signatures for calls into the native browser library, plus a struct for a frame it
 * hands back. Most calls address one view by its int viewId and return bool for success. Strings
 * are marshalled as LPWStr, so text crosses as null-terminated UTF-16. Some calls take a single
 * JSON string instead of separate fields, and QuariVik_Init_Delegate takes the host window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace CEF {
    internal delegate bool QuariVikChangeRenderUrlDelegate(int viewId, [MarshalAs(UnmanagedType.LPWStr)]
        string url);

    internal delegate void QuariVikRenderWndProc(int viewId, uint message, IntPtr wParam, IntPtr lParam);

    internal delegate bool QuariVikGoBackFun(int viewId);

    internal delegate bool QuariVikGoForwardFun(int viewId);

    internal delegate bool QuariVikInitDelegate();

    internal delegate bool QuariVikUnInitDelegate();

    internal delegate void QuariVikGetSource(int viewId);

    internal delegate void QuariVikGetText(int viewId);

    internal delegate bool QuariVikLoadUrlDelegate(IntPtr hModule, [MarshalAs(UnmanagedType.LPWStr)]
        string json);

    /// <summary>
    /// Width, height and the pixel pointer are passed by reference so the native side can fill them
    /// in for the view's current frame.
    /// </summary>
    internal delegate bool QuariVikGetOsrDataDelegate(int viewId, ref int width, ref int height, ref IntPtr data);

    internal delegate bool QuariVikSizeRenderChangeDelegate(int viewId, [MarshalAs(UnmanagedType.LPWStr)]
    string json);

    internal delegate void QuariVik_PostChar_Delegate(IntPtr hWnd, int wParam);

    internal delegate void QuariVikStartClientDelegate(bool bStart);

    internal delegate bool QuariVikClearCookie(int viewId, [MarshalAs(UnmanagedType.LPWStr)] string url, [MarshalAs(UnmanagedType.LPWStr)] string cookieName);

    internal delegate bool QuariVikClearAllCookie(int viewId);

    internal delegate void QuariVikThumbnailSaveDelegate([MarshalAs(UnmanagedType.LPWStr)] string url, [MarshalAs(UnmanagedType.LPWStr)] string path);

    internal delegate bool QuariVik_Init_Delegate(IntPtr hWnd, bool widthNativeWindowProc, bool withConsole);

    /// <summary>
    /// A delegate handed to native code as a callback must stay referenced on the managed side for
    /// as long as native code may call it. Otherwise the garbage collector can reclaim it.
    /// </summary>
    internal delegate void QuariVik_SetWindowProc_Delegate(WindowMessageProcCallback pCallback);

    internal delegate void QuariVik_Release_Delegate();

    internal delegate void QuariVikCommandLineDelegate([MarshalAs(UnmanagedType.LPWStr)] string commandline);

    internal delegate void QuariVikSetPPTMainHwnd(IntPtr hWnd);

    internal delegate bool QuariVikCloseByWndDelegate(int viewId);

    internal delegate bool QuariVikZoomDelegate(int viewId, int percentage);

    internal delegate bool QuariVikExecuteJS(int viewId, [MarshalAs(UnmanagedType.LPWStr)] string jsCode);

    internal delegate bool QuariVikExecuteJSLoaded(int viewId, [MarshalAs(UnmanagedType.LPWStr)] string jsCode);

    //Struct
    internal struct TextureInterop {
        /// <summary>
        /// A C# struct is laid out sequentially by default, so pointer, width and height must stay
        /// in this order to match the native layout.
        /// </summary>
        public IntPtr data;
        public int width;
        public int height;
    }
}
