// Stands in for the program window's message queue as NdLibCef hooks it (Windows' SendMessage to the window): the
// WM_COPYDATA messages sent to the window from any thread reach the hooked window procedure on the main thread, each
// frame, in the order sent; without a hook they are dropped, as no one handles them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace NativePlugins
{
    public static class AppWindow
    {
        private const uint WM_COPYDATA = 0x004A;
        private static readonly Queue<KeyValuePair<int, string>> s_Queue = new Queue<KeyValuePair<int, string>>();
        private static GameObject s_Hook;

        internal static Delegate WindowProc { get; set; }

        internal static void Hook()
        {
            if (s_Hook == null)
            {
                s_Hook = new GameObject("NdLibCef Window Hook");
                UnityEngine.Object.DontDestroyOnLoad(s_Hook);
                s_Hook.AddComponent<WindowMessagePump>();
            }
        }

        internal static void Unhook()
        {
            if (s_Hook != null)
            {
                UnityEngine.Object.Destroy(s_Hook);
                s_Hook = null;
            }
            WindowProc = null;
            lock (s_Queue)
            {
                s_Queue.Clear();
            }
        }

        /// <summary>WM_COPYDATA to the window: dwData and the text as UTF-8 bytes (COPYDATASTRUCT).</summary>
        public static void SendCopyData(int dwData, string text)
        {
            lock (s_Queue)
            {
                if (s_Hook != null)
                {
                    s_Queue.Enqueue(new KeyValuePair<int, string>(dwData, text));
                }
            }
        }

        internal static void Pump()
        {
            while (true)
            {
                KeyValuePair<int, string> message;
                lock (s_Queue)
                {
                    if (s_Queue.Count == 0 || WindowProc == null)
                    {
                        return;
                    }
                    message = s_Queue.Dequeue();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(message.Value);
                IntPtr data = Marshal.AllocHGlobal(Math.Max(bytes.Length, 1));
                IntPtr copyData = Marshal.AllocHGlobal(IntPtr.Size * 3);
                try
                {
                    Marshal.Copy(bytes, 0, data, bytes.Length);
                    // COPYDATASTRUCT: dwData (pointer-sized), cbData (int, padded), lpData (pointer).
                    Marshal.WriteIntPtr(copyData, 0, new IntPtr(message.Key));
                    Marshal.WriteInt32(copyData, IntPtr.Size, bytes.Length);
                    Marshal.WriteIntPtr(copyData, IntPtr.Size * 2, data);
                    WindowProc.DynamicInvoke(WM_COPYDATA, IntPtr.Zero, copyData);
                }
                finally
                {
                    Marshal.FreeHGlobal(copyData);
                    Marshal.FreeHGlobal(data);
                }
            }
        }
    }
}
