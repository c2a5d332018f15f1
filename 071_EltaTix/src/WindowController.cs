/*
 * Process-wide wrapper over the static WinWindow native window API, reached through a lazily
 * created singleton. The Register and Remove methods attach or detach callers' delegates directly
 * on WinWindow's static events. Most native calls are skipped when running inside the Unity
 * editor. ShowWnd is the only place that raises OnWindowStyleChanged, and it does so after the
 * native show call. Release clears the cursor and close handlers, and it is the only method whose
 * native call runs solely inside the editor.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;

namespace EltaTix
{
    public class WindowController
    {
        /// <summary>
        /// Created on the first read of Instance and then reused for the rest of the process.
        /// </summary>
        private static WindowController _instance;

        private static object locker = new object();

        public static WindowController Instance
        {
            get
            {
                // The outer check skips locking once the instance exists. The inner check stops
                // two threads that both passed the outer check from each creating an instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new WindowController();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Subscriptions made through OnWindowStyleChanged are kept here and raised only from
        /// ShowWnd, not from WinWindow's own style event.
        /// </summary>
        private WeakEvent<System.EventHandler<WindowStyleEventArgs>> onWindowStyleChanged = new WeakEvent<EventHandler<WindowStyleEventArgs>>();

        public event System.EventHandler<WindowStyleEventArgs> OnWindowStyleChanged
        {
            add { this.onWindowStyleChanged.Add(value); }
            remove { this.onWindowStyleChanged.Remove(value); }
        }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get a controller.
        /// </summary>
        private WindowController()
        {

        }

        /// <summary>
        /// 监听窗口样式改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterWndStyleChangedEvent(Action<WStyle> callback)
        {
            // Removing a callback later needs a delegate equal to this one, meaning the same
            // target and method, or it stays attached to WinWindow.
            WinWindow.OnWindowStyleChange += callback;
        }

        /// <summary>
        /// 移除监听窗口样式改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RemoveWndStyleChangedEvent(Action<WStyle> callback)
        {
            WinWindow.OnWindowStyleChange -= callback;
        }

        /// <summary>
        /// 监听窗口大小改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterWndSizeChangedEvent(Action<int, int> callback)
        {
            WinWindow.OnWindowSizeChange += callback;
        }

        /// <summary>
        /// 移除监听窗口大小改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RemoveWndSizeChangedEvent(Action<int, int> callback)
        {
            WinWindow.OnWindowSizeChange -= callback;
        }

        /// <summary>
        /// 监听窗口光标形状改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterWndCursorChangedEvent(WinWindow.ChangeCursorDelegate callback)
        {
            // The cursor callbacks subscribed here are dropped by Release, which clears this event
            // outright.
            WinWindow.OnCursorChange += callback;
        }

        /// <summary>
        /// 移除监听窗口光标形状改变的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RemoveWndCursorChangedEvent(WinWindow.ChangeCursorDelegate callback)
        {
            WinWindow.OnCursorChange -= callback;

        }

        /// <summary>
        /// 监听窗口关闭的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterAppClosedEvent(Func<bool> callback)
        {
            // Handlers added here are also dropped by Release, together with any handlers attached
            // elsewhere.
            WinWindow.OnApplicationCloseTerminateHandler += callback;
        }

        /// <summary>
        /// 移除监听窗口关闭的通知
        /// </summary>
        /// <param name="callback"></param>
        public void RemoveAppClosedEvent(Func<bool> callback)
        {
            WinWindow.OnApplicationCloseTerminateHandler -= callback;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="bfullscreen">是否全屏</param>
        /// <param name="bshow">是否有阴影</param>
        public void Initialize(IntPtr hWnd, bool bfullscreen, bool bshow = true)
        {
            if (!Application.isEditor)
            {
                // The last two arguments are passed as fixed values and the caller cannot change
                // them.
                WinWindow.OnInitActive(hWnd, bfullscreen, bshow, -1, -1);
            }
        }

        /// <summary>
        /// 设置窗口阴影
        /// </summary>
        /// <param name="hWnd"></param>
        public void SetWinShadow(IntPtr hWnd)
        {
            if (!Application.isEditor)
            {
                WinWindow.SetWinShadow(hWnd);
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Release()
        {
            // Assigning null removes every subscriber of these two events, including any not added
            // through this class. The style and size events keep their subscribers.
            WinWindow.OnCursorChange = null;
            WinWindow.OnApplicationCloseTerminateHandler = null;
            // The condition here is the reverse of the other methods: WinWindow.Release is called
            // only when running in the editor.
            if (Application.isEditor)
            {
                WinWindow.Release();
            }
        }

        /// <summary>
        /// 退出全屏
        /// </summary>
        public void ExitFullMode()
        {
            if (!Application.isEditor)
            {
                WinWindow.ExitFullScreen();
            }
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowWnd(WStyle style)
        {
            if (!Application.isEditor)
            {
                WinWindow.ShowWindow(style, 0, 0, 0, 0, true);

                // Listeners are notified only after the native show call, and only outside the
                // editor. In the editor OnWindowStyleChanged never fires.
                WindowStyleEventArgs windowStyleEventArgs = new WindowStyleEventArgs();
                windowStyleEventArgs.Style = style;
                onWindowStyleChanged.Raise(this, windowStyleEventArgs);
            }
        }

        /// <summary>
        /// 添加NCHitTest识别的区域
        /// </summary>
        /// <param name="gObj"></param>
        public void AddNCHitTest(GameObject gObj)
        {
            // A single statement without braces, skipped in the editor like the other native
            // calls.
            if (!UnityEngine.Application.isEditor)
                WinWindow.AddNCHitTest(gObj);
        }

        /// <summary>
        /// 设置窗口标题
        /// </summary>
        /// <param name="title"></param>
        public void SetWindowTitle(string title)
        {
            if (!Application.isEditor)
            {
                WinWindow.SetWindowTitle(title);
            }
        }

        public void SetTopWindow()
        {
            if (!UnityEngine.Application.isEditor)
            {
                WinWindow.SetTopWindow();
            }
        }
    }

    /// <summary>
    /// Payload for OnWindowStyleChanged, carrying the style that ShowWnd was given.
    /// </summary>
    public class WindowStyleEventArgs : EventArgs
    {
        private WStyle style;

        public WStyle Style
        {
            get { return style; }
            set { style = value; }
        }
    }
}
