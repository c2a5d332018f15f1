/*
 * Bridges a native drag-and-drop library to managed events for a single window. Register passes
 * the window handle to the native Init, hands it four callback delegates and enables the drop
 * target. The native side then calls back on drag enter and on drops of file lists, text or image
 * bytes. Each callback copies the unmanaged data into managed strings, lists or arrays and raises
 * the matching event through a WeakEvent, so subscribers are held only weakly. The single instance
 * is reached through Instance, and UnRegister calls the native Release.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace PriviZo.DragFile
{
    /// <summary>
    /// 文件拖拽消息事件管理器
    /// </summary>
    public class DragFileManager
    {
        [DllImport("DragFileWin")]
        private static extern bool Init(IntPtr hWnd);
        [DllImport("DragFileWin")]
        private static extern void Release();
        [DllImport("DragFileWin", CallingConvention = CallingConvention.StdCall)]
        private static extern void RegisterDragFiles(OnDragFileEvent callback);
        [DllImport("DragFileWin", CallingConvention = CallingConvention.StdCall)]
        private static extern void RegisterDragText(OnDragTextDelegate callback);
        [DllImport("DragFileWin", CallingConvention = CallingConvention.StdCall)]
        private static extern void RegisterDragImage(OnDragImageDelegate callback);
        [DllImport("DragFileWin", CallingConvention = CallingConvention.StdCall)]
        private static extern void RegisterEnterDropArea(OnDragEnterDelegate callback);
        [DllImport("DragFileWin")]
        private static extern void SetDragTargetState(int state);
        [System.Runtime.InteropServices.DllImport("kernel32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr GlobalLock(HandleRef handle);
        [System.Runtime.InteropServices.DllImport("kernel32.dll", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool GlobalUnlock(HandleRef handle);

        /// <summary>
        /// Lock object used only while Instance creates the single manager.
        /// </summary>
        private static object locker = new object();
        private static DragFileManager instance = null;
        /// <summary>
        /// 单例模式
        /// </summary>
        public static DragFileManager Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both saw null from building two
                // instances.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new DragFileManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Dragging item into draging area.
        /// </summary>
        public event EventHandler<EventArgs> OnDragEnter
        {
            // Subscribing stores the handler's target weakly, so a subscriber that is otherwise
            // unreachable can be collected and then stops receiving the event without being
            // removed.
            add { this.onDragEnter.Add(value); }
            remove { this.onDragEnter.Remove(value); }
        }

        /// <summary>
        /// When draging item under dragging target area, this event will been called.
        /// 当拖拽内容在拖拽区域的时候，该事件会被调用
        /// </summary>
        public event EventHandler<DragFileEventArgs> OnDragFile
        {
            add { this.onDragFile.Add(value); }
            remove { this.onDragFile.Remove(value); }
        }
        /// <summary>
        /// Draging Text
        /// 拖拽文本
        /// </summary>
        public event EventHandler<DragTextEventArgs> OnDragText
        {
            add { this.onDragText.Add(value); }
            remove { this.onDragText.Remove(value); }
        }
        /// <summary>
        /// Draging Image
        /// 将拖拽的图片内容，转为内存流，如果需要保存为文件，
        /// 可用自己的方法保存
        /// </summary>
        public event EventHandler<DragImageEventArgs> OnDragImage
        {
            add { this.onDragImage.Add(value); }
            remove { this.onDragImage.Remove(value); }
        }
        private WeakEvent<EventHandler<EventArgs>> onDragEnter = new WeakEvent<EventHandler<EventArgs>>();
        private WeakEvent<EventHandler<DragFileEventArgs>> onDragFile = new WeakEvent<EventHandler<DragFileEventArgs>>();
        private WeakEvent<EventHandler<DragTextEventArgs>> onDragText = new WeakEvent<EventHandler<DragTextEventArgs>>();
        private WeakEvent<EventHandler<DragImageEventArgs>> onDragImage = new WeakEvent<EventHandler<DragImageEventArgs>>();


        /// <summary>
        /// Private so that Instance is the only way to obtain a manager.
        /// </summary>
        private DragFileManager()
        {


        }
        /// <summary>
        /// 注册指定窗口，进行拖拽处理
        /// </summary>
        /// <param name="hWnd"></param>
        public void Register(IntPtr hWnd)
        {
            // The window handle goes to Init first; the callbacks are registered afterwards and
            // the drop target is switched on last through SetDragState(true), which passes state
            // 0.
            Init(hWnd);
            // Each delegate is stored in a field before it is handed to native code, so it stays
            // reachable as long as the manager does; a delegate referenced only from native code
            // could be collected, leaving the native side with a dangling callback.
            OnDragTextDelegateListener = new OnDragTextDelegate(OnDragTextOver);
            RegisterDragText(OnDragTextDelegateListener);
            OnDragImageDelegateListener = new OnDragImageDelegate(OnDragImageOver);
            RegisterDragImage(OnDragImageDelegateListener);
            OnDragFileEventListener = new OnDragFileEvent(OnDragFilesOver);
            RegisterDragFiles(OnDragFileEventListener);
            OnDragEnterDelegateListener = new OnDragEnterDelegate(OnDragEnterAreaFile);
            RegisterEnterDropArea(OnDragEnterDelegateListener);
            SetDragState(true);
        }

        /// <summary>
        /// These fields exist to keep the marshalled callbacks alive; they are assigned again on
        /// each Register call.
        /// </summary>
        private OnDragTextDelegate OnDragTextDelegateListener;
        private OnDragImageDelegate OnDragImageDelegateListener;
        private OnDragFileEvent OnDragFileEventListener;
        private OnDragEnterDelegate OnDragEnterDelegateListener;
        /// <summary>
        /// StdCall makes the function pointers marshalled from these delegates use the same calling
        /// convention as the native registration functions declared above.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void OnDragTextDelegate(IntPtr content, bool isUnicodeText, int length);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void OnDragImageDelegate(IntPtr content, int length);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void OnDragFileEvent(IntPtr content, int length);
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void OnDragEnterDelegate();

        /// <summary>
        /// 取消 DragFileManager的注册
        /// 在OnDestroyed中调用
        /// </summary>
        public void UnRegister()
        {
            // Only the native Release is called; the stored callback delegates and the event
            // subscribers stay as they are.
            Release();
        }

        /// <summary>
        /// 设置接收拖放文件的拖放状态
        /// </summary>
        /// <param name="enable"></param>
        public void SetDragState(bool enable)
        {
            // true is sent as 0 and false as 1, so callers pass the meaning and the native value
            // is mapped here.
            SetDragTargetState(enable ? 0 : 1);
        }
        private void OnDragEnterAreaFile()
        {
            onDragEnter.Raise(this, EventArgs.Empty);
        }
        /// <summary>
        /// Copies length bytes from native memory, decodes them and splits them into names. The
        /// event is raised even when the pointer is zero or a step throws, and in that case
        /// DragFiles is null.
        /// </summary>
        private void OnDragFilesOver(IntPtr fileNamesPtr, int length)
        {
            List<string> fileNames = null;
            try
            {
                if (fileNamesPtr != IntPtr.Zero)
                {
                    string filesInfoUtf8 = string.Empty;
                    // length is a byte count; a negative value makes this allocation throw, and
                    // the catch below logs it.
                    byte[] utf8Data = new byte[length];
                    Marshal.Copy(fileNamesPtr, utf8Data, 0, length);
                    // Despite the variable names, the bytes are decoded with the GB2312 code page;
                    // if the runtime has no such encoding, GetEncoding throws and the catch logs
                    // it.
                    filesInfoUtf8 = Encoding.GetEncoding("GB2312").GetString(utf8Data);
                    fileNames = GetFilesInfoByStr(filesInfoUtf8);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
            DragFileEventArgs args = new DragFileEventArgs();
            args.DragFiles = fileNames;
            onDragFile.Raise(this, args);
        }

        /// <summary>
        /// Returns an empty list for null or empty input, so callers never get null from here.
        /// </summary>
        private List<string> GetFilesInfoByStr(string fileNames)
        {
            List<string> list = new List<string>();
            try
            {
                if (!string.IsNullOrEmpty(fileNames))
                {
                    // Splits on "?" and keeps empty entries: "a.txt?b.txt?" yields a.txt, b.txt
                    // and an empty string.
                    string[] arrayFileNames = fileNames.Split(new string[] { "?" }, StringSplitOptions.None);
                    if (arrayFileNames != null
                        && arrayFileNames.Length > 0)
                    {
                        list.AddRange(arrayFileNames);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            return list;
        }


        /// <summary>
        /// Copies length bytes of image data into a new array and raises OnDragImage with it; if
        /// the copy throws, the error is logged and no event is raised.
        /// </summary>
        private void OnDragImageOver(IntPtr content, int length)
        {
            try
            {
                byte[] fileImage = new byte[length];
                Marshal.Copy(content, fileImage, 0, length);
                if (fileImage != null)
                {
                    DragImageEventArgs args = new DragImageEventArgs();
                    args.ImageData = fileImage;
                    onDragImage.Raise(this, args);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Both branches read up to the first zero terminator and do not use length, so the native
        /// text must be null-terminated. isUnicodeText chooses between UTF-16 characters and a
        /// narrow byte string.
        /// </summary>
        private void OnDragTextOver(IntPtr content, bool isUnicodeText, int length)
        {
            if (content != IntPtr.Zero)
            {
                string contentStr = string.Empty;
                try
                {
                    if (isUnicodeText)
                    {
                        unsafe
                        {
                            // The unsafe blocks require the assembly to be compiled with unsafe
                            // code allowed.
                            char* lpString = (char*)(void*)content;
                            contentStr = new string(lpString);
                        }
                    }
                    else
                    {
                        unsafe
                        {
                            sbyte* lpString = (sbyte*)(void*)content;
                            contentStr = new string(lpString);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }

                // Empty or undecodable text raises no event, unlike the file callback, which
                // always raises.
                if (!string.IsNullOrEmpty(contentStr))
                {
                    DragTextEventArgs args = new DragTextEventArgs();
                    args.Text = contentStr;
                    onDragText.Raise(this, args);
                }
            }
        }
    }

    /// <summary>
    /// Dragging File Event Class
    /// 拖拽文件事件的参数
    /// </summary>
    public class DragFileEventArgs : System.EventArgs
    {
        /// <summary>
        /// Null when the native pointer was zero or decoding failed; otherwise it holds the
        /// "?"-separated names in order, including empty entries.
        /// </summary>
        private List<string> listDragFiles = null;
        /// <summary>
        /// Dragging file list
        /// 拖拽的文件列表
        /// </summary>
        public List<string> DragFiles
        {
            get
            {
                return listDragFiles;
            }
            internal set
            {
                listDragFiles = value;
            }
        }
    }
    /// <summary>
    /// Dragging Image Event
    /// 拖拽图片时的事件参数
    /// </summary>
    public class DragImageEventArgs : System.EventArgs
    {
        /// <summary>
        /// A managed copy of the native bytes, so subscribers may keep it after the callback
        /// returns.
        /// </summary>
        private byte[] imageData = null;
        /// <summary>
        /// dragging image data
        /// 拖拽的图片内容
        /// </summary>
        public byte[] ImageData
        {
            get
            {
                return imageData;
            }
            internal set
            {
                imageData = value;
            }
        }
    }
    /// <summary>
    /// Dragging Text Event
    /// 拖拽文本的事件触发参数
    /// </summary>
    public class DragTextEventArgs : System.EventArgs
    {
        /// <summary>
        /// The setters are internal, so only this assembly fills in event data.
        /// </summary>
        private string text = string.Empty;
        /// <summary>
        /// 拖拽的文本内容
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            internal set
            {
                text = value;
            }
        }
    }
}
