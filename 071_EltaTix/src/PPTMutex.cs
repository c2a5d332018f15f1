/*
 * Wraps Win32 named-mutex calls. Create makes a mutex owned by the calling thread, and the
 * parameterless form keeps its handle for Close. ReleaseMutex gives up and closes any handle
 * passed in, and both close paths are skipped on Android.
 */
using System;
using SylaTec;

namespace EltaTix
{
    public static class PPTMutex
    {

        private static IntPtr _mutexInstance;
        public static IntPtr MutexInstance
        {
            get { return _mutexInstance; }
        }

        public static IntPtr Create()
        {
            _mutexInstance = WindowsAPI.CreateMutex(IntPtr.Zero, true, "3dppt_appmutex");
            return _mutexInstance;
        }

        /// <summary>
        /// This handle is not stored, so Close will not touch it and the caller must pass it to
        /// ReleaseMutex.
        /// </summary>
        public static IntPtr Create(String lpName)
        {
            IntPtr h = WindowsAPI.CreateMutex(IntPtr.Zero, true, lpName);
            long last = WindowsAPI.GetLastError();
            return h;
        }

        public static void Close()
        {
            if (!PlatformUtility.IsAndroid)
            {
                if (_mutexInstance != IntPtr.Zero)
                {
                    WindowsAPI.CloseHandle(_mutexInstance);
                }
            }
        }
        public static void ReleaseMutex(IntPtr mutex)
        {
            if (!PlatformUtility.IsAndroid)
            {
                if (mutex != IntPtr.Zero)
                {
                    WindowsAPI.ReleaseMutex(mutex);
                    WindowsAPI.CloseHandle(mutex);
                    mutex = IntPtr.Zero;
                }
            }
        }
    }
}
