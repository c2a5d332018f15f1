/*
 * Declares bindings to the native UnityWnd library. Managed delegates are passed in as callbacks
 * for window messages, mini-size and restore. A received message is read as a pointer plus a
 * separately queried length. Init takes a window handle, and release and SetAppUserModeId act on
 * the native side. Delegates given to the Register functions must stay referenced from managed
 * code while native code may call them, because the garbage collector does not track native
 * copies.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class WinMsgHandler
{
    public delegate bool OnWindProcDelegate(uint nMessage, IntPtr wParam, IntPtr lParam);
    public delegate int OnWindMiniSizeDelegate();
    public delegate int OnWindRestoreDelegate();


    [DllImport ("UnityWnd", EntryPoint="RegisterWinProcHandle")]
	public static extern int RegisterWinProcHandle(OnWindProcDelegate func);


    [DllImport("UnityWnd", EntryPoint = "RegisterMixSizeHandle")]
    public static extern int RegisterWindMiniSizeHandle(OnWindMiniSizeDelegate func);

    [DllImport("UnityWnd", EntryPoint = "RegisterRestoreHandle")]
    public static extern int RegisterWindRestoreHandle(OnWindRestoreDelegate func);

    [DllImport("UnityWnd.dll", EntryPoint="RecieveMsg")] 
    public static extern IntPtr RecieveMsg();

    [DllImport("UnityWnd.dll", EntryPoint = "RecieveMsgLength")]
    public static extern Int32 RecieveMsgLength();

    [DllImport("UnityWnd", EntryPoint = "Init")]
    public static extern bool Init(IntPtr hWnd);


	[DllImport ("UnityWnd", EntryPoint="release")]
	public static extern void release ();
    //释放动态库资源，调用ReleaseDLL库函数
    //DllImportAttribute用参数指定的DLL名称作为导出函数的源

    /// <summary>
    /// 设置当前进程的 显示ID，就可以设置任务栏图标
    /// 基本上要和UniWinDll.dll中的东西保持一直
    /// </summary>
    /// <param name="appUserModeId"></param>
    [DllImport("UnityWnd", EntryPoint = "SetAppUserModeId")]
    public static extern void SetAppUserModeId([MarshalAs(UnmanagedType.LPWStr)] string appUserModeId);

}
