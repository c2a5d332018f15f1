/*
 * Receives window messages from the native library through a callback that the constructor
 * registers. Keyboard messages go to the view of the focused web component. WM_COPYDATA payloads
 * are decoded as UTF-8 text and dispatched as system events, while WM_CHAR and WM_DEADCHAR are
 * ignored. The handler has to be built after QuariVikLib is loaded and initialized, because
 * SetWindowProc does nothing before then.
 */
using CEF;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CEF
{
    class KitMessageHandler
    {
        public const uint WM_KEYDOWN = 0x0100;
        public const uint WM_KEYUP = 0x0101;
        public const uint WM_CHAR = 0x0102;
        public const uint WM_DEADCHAR = 0x0103;
        public const uint WM_SYSKEYDOWN = 0x0104;
        public const uint WM_SYSKEYUP = 0x0105;
        public const uint WM_SYSCHAR = 0x0106;
        public const uint WM_SYSDEADCHAR = 0x0107;

        public const int WM_COPYDATA = 0x0004A;

        /// <summary>
        /// Held in a field so the delegate stays reachable, and is not garbage-collected, while the
        /// native side may still call it through its function pointer.
        /// </summary>
        private WindowMessageProcCallback windowProcCallback;

        public KitMessageHandler()
        {
            windowProcCallback = OnWindowMessageProc;
            QuariVikLib.Instance.SetWindowProc(windowProcCallback);
        }

        protected virtual void OnWindowMessageProc(uint nMessage, IntPtr wParam, IntPtr lParam)
        {

            switch (nMessage)
            {
                case WM_KEYDOWN:
                case WM_KEYUP:
                case WM_SYSKEYDOWN:
                case WM_SYSKEYUP:
                case WM_SYSCHAR:
                    {
                        // 27 is the Escape virtual-key code; these messages are dropped and never
                        // reach the page.
                        if (wParam.ToInt32() == 27)
                        {
                            break;
                        }
                        // Only the focused component gets keys; when nothing has focus the message
                        // is discarded.
                        NdWebUIComponent webView = WebComponentsMgr.Instance.GetFocusComponent();
                        if (webView != null)
                        {
                            NdWebCoreKit.RenderWindowProc(webView.viewID, nMessage, wParam, lParam);
                        }
                    }
                    break;
                case WM_COPYDATA:
                    try
                    {
                        COPYDATASTRUCT cdata;
                        cdata = new COPYDATASTRUCT();
                        // lParam points to a native COPYDATASTRUCT, which is read into a managed
                        // copy before its data pointer is used.
                        cdata = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                        // cData is the payload length in bytes; a zero-length payload dispatches
                        // nothing.
                        if (cdata.cData > 0)
                        {
                            byte[] buf = new byte[cdata.cData];
                            Marshal.Copy(cdata.lpData, buf, 0, cdata.cData);
                            string strPath = System.Text.Encoding.UTF8.GetString(buf);
                            if (strPath.CompareTo("about:blank") == 0)
                            {
                                // Inside the try this break leaves the whole switch, so an
                                // "about:blank" payload raises no event.
                                break;
                            }
                            Event.System.Dispatch(cdata.dwData.ToInt32(), strPath);

                            // The same string is dispatched a second time, keyed by WM_COPYDATA,
                            // with dwData passed along as an argument.
                            Event.System.Dispatch(WM_COPYDATA, cdata.dwData.ToInt32(), strPath);
                        }
                    }
                    catch (Exception e)
                    {
                        // Marshalling or listener failures are logged and swallowed, so the native
                        // callback never sees a managed exception.
                        Debug.LogError(string.Format(" ==> KitMessageHandler OnWindowMessageProc exception: {0}", e.Message));
                    }
                    break;

                case WM_CHAR:
                    break;

                case WM_DEADCHAR:
                    break;
            }
        }
    }
}
