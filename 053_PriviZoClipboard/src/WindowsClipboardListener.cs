/*
 * Connects a native Windows library to the clipboard manager through P/Invoke, and acts only when
 * Unity runs on Windows, in the editor or the player. Initialize passes the window handle to the
 * native side, registers two callbacks, then requests the current clipboard data and format list
 * so the manager starts with what is already copied. The data callback turns text, bitmap and
 * file-drop payloads into ClipboardData objects and stores each one as the manager's whole
 * content. The type callback forwards each format code to the manager. Both callbacks reach the
 * manager through its singleton.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PriviZo.Clipboard
{
    internal class WindowsClipboardListener
    {
        /// <summary>
        /// Standard Windows clipboard format codes; OnClipboardChanged ignores payloads with any
        /// other code.
        /// </summary>
        private const int CF_TEXT = 1;
        private const int CF_DIB = 8;
        private const int CF_HDROP = 15;

        [DllImport("ClipboardWin")]
        private static extern bool Init(IntPtr mainWindowHandler);

        [DllImport("ClipboardWin")]
        private static extern void Release();

        /// <summary>
        /// OnClipboardChanged
        /// </summary>
        /// <param name="evt"></param>
        [DllImport("ClipboardWin")]
        private static extern void RegisterClipboardEvent(OnClipboardChangedDelegate evt);

        [DllImport("ClipboardWin")]
        private static extern void GetSysClipboardData();

        /// <summary>
        /// OnClipboardType
        /// </summary>
        /// <param name="evt"></param>
        [DllImport("ClipboardWin")]
        private static extern void RegisterClipboardTypeEvent(OnClipboardTypeDelegate evt);

        [DllImport("ClipboardWin")]
        private static extern void GetSysClipboardTypes();



        /// <summary>
        /// Marked stdcall so the function pointer handed to native code uses the calling convention
        /// that native code expects.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnClipboardChangedDelegate(IntPtr content, int type, int length);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void OnClipboardTypeDelegate(int type);

        /// <summary>
        /// Kept in fields so the delegates stay reachable while native code holds pointers to them;
        /// a collected delegate would leave the native side calling into invalid memory.
        /// </summary>
        public OnClipboardChangedDelegate OnClipboardChangedListener;
        public OnClipboardTypeDelegate OnClipboardTypeListener;
        #region Singleton

        private static WindowsClipboardListener instance = null;

        static readonly object locker = new object();

        public static WindowsClipboardListener Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new WindowsClipboardListener();
                        }
                    }
                }

                return instance;
            }

        }

        private IntPtr windowHandler = IntPtr.Zero;

        private bool isInit = false;

        private WindowsClipboardListener()
        {
        }
        #endregion

        /// <summary>
        /// On other platforms this does nothing, and no data ever reaches the manager. Callbacks
        /// are registered before GetSysClipboardData and GetSysClipboardTypes, because those void
        /// calls deliver their results only through the callbacks. If a native call throws, the
        /// error is logged and isInit stays false, so a later call tries again.
        /// </summary>
        public void Initialize(IntPtr mainWindowHandler)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                try
                {
                    if (!isInit)
                    {
                        windowHandler = mainWindowHandler;

                        Init(windowHandler);
                        OnClipboardChangedListener = new OnClipboardChangedDelegate(OnClipboardChanged);
                        RegisterClipboardEvent(OnClipboardChangedListener);

                        OnClipboardTypeListener = new OnClipboardTypeDelegate(OnClipboardTypeChanged);
                        RegisterClipboardTypeEvent(OnClipboardTypeListener);

                        GetSysClipboardData();
                        GetSysClipboardTypes();

                        isInit = true;
                    }
                }
                catch (Exception exp)
                {
                    Debug.LogError( string.Format("{0}:{1}\r\n{2}", exp.Source, exp.Message, exp.StackTrace));
                }


            }
        }

        /// <summary>
        /// Resets isInit so that Initialize can run the native setup again.
        /// </summary>
        public void Destory()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer)
            {
                try
                {
                    Release();
                    windowHandler = IntPtr.Zero;
                    OnClipboardChangedListener = null;

                    isInit = false;
                }
                catch (Exception exp)
                {
                    Debug.LogError(string.Format("{0}:{1}\r\n{2}", exp.Source, exp.Message, exp.StackTrace));
                }

            }
        }

        /// <summary>
        /// length is the payload size in bytes as reported by the native side. The bytes are copied
        /// out before use, so nothing keeps the native pointer after this method returns.
        /// Exceptions are logged here and do not propagate back into native code.
        /// </summary>
        private void OnClipboardChanged(IntPtr content, int type, int length)
        {
            try
            {
                if (type == CF_TEXT)
                {
                    byte[] bytes = new byte[length];
                    Marshal.Copy(content, bytes, 0, length);

                    if (bytes != null)
                    {
                        string content2 = System.Text.Encoding.Default.GetString(bytes);
                        // Text that decodes to an empty string is dropped, so an empty copy leaves
                        // the previous contents in place.
                        if (!string.IsNullOrEmpty(content2))
                        {
                            ClipboardTextData textData = new ClipboardTextData();
                            textData.Content = content2;
                            ClipboardManager.Instance.Add(textData);
                        }
                    }
                }
                else if (type == CF_DIB)
                {
                    byte[] bytes = new byte[length];
                    Marshal.Copy(content, bytes, 0, length);

                    if (bytes != null)
                    {
                        ClipboardImageData imageData = new ClipboardImageData();
                        // Image bytes are stored exactly as received, with no decoding or header
                        // check.
                        imageData.Content = bytes;
                        ClipboardManager.Instance.Add(imageData);
                    }
                }
                else if (type == CF_HDROP)
                {
                    byte[] bytes = new byte[length];
                    Marshal.Copy(content, bytes, 0, length);

                    if (bytes != null && bytes.Length> 0)
                    {
                        string content2 = System.Text.Encoding.Default.GetString(bytes);
                        if (!string.IsNullOrEmpty(content2))
                        {
                            string[] fileArrays = null;

                            // Paths are split on '|': "a.txt|b.png" becomes two entries, and a
                            // string without '|' becomes a single path. StringSplitOptions.None
                            // keeps empty pieces, so a trailing '|' yields an empty path.
                            if (content2.Contains("|"))
                            {
                                fileArrays = content2.Split(new string[] { "|" }, StringSplitOptions.None);
                            }
                            else
                            {
                                fileArrays = new string[] { content2 };
                            }

                            if (fileArrays != null && fileArrays.Length > 0)
                            {
                                ClipboardFileData fileData = new ClipboardFileData();
                                for (int index = 0; index < fileArrays.Length; index++)
                                {
                                    fileData.Content.Add(fileArrays[index]);
                                }

                                ClipboardManager.Instance.Add(fileData);
                            }

                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Debug.LogError(string.Format("{0}:{1}\r\n{2}", exp.Source, exp.Message, exp.StackTrace));
            }
        }

        /// <summary>
        /// Called once per format code during a native type query; the manager collects these codes
        /// for GetClipboardFormats.
        /// </summary>
        private void OnClipboardTypeChanged(int type)
        {
            ClipboardManager.Instance.AddClipboardFormat(type);
        }

        /// <summary>
        /// The results arrive through OnClipboardTypeChanged, not as a return value.
        /// </summary>
        internal void GetClipboardTypes()
        {

            GetSysClipboardTypes();
        }
    }
}
