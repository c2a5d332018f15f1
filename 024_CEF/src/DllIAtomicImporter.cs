using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CEF
{
    /// <summary>
    /// Loads one native library from a folder and finds its exports by name as delegates. On Windows the
    /// library is loaded with LoadLibrary and its exports found with GetProcAddress. Elsewhere there is no
    /// Windows library loader: the library is a managed plug-in, the assembly of the same name beside the
    /// program, whose public static methods are its exports.
    /// </summary>
    internal class DllIAtomicImporter
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryW(string path);

        [DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);

        [DllImport("kernel32")]
        private static extern bool FreeLibrary(IntPtr module);

        private IntPtr _module = IntPtr.Zero;
        private Assembly _plugin;
        private readonly Dictionary<string, Delegate> _exports = new Dictionary<string, Delegate>();

        private static bool IsWindows
        {
            get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; }
        }

        public bool LoadLibrary(string dllDir, string dllName)
        {
            Release();
            if (IsWindows)
            {
                _module = LoadLibraryW(Path.Combine(dllDir, dllName));
                if (_module == IntPtr.Zero)
                {
                    Debug.LogError("LoadLibrary failed: " + Path.Combine(dllDir, dllName) + ", error " + Marshal.GetLastWin32Error());
                }
                return _module != IntPtr.Zero;
            }
            try
            {
                _plugin = Assembly.Load(new AssemblyName(Path.GetFileNameWithoutExtension(dllName)));
            }
            catch (Exception e)
            {
                Debug.LogError("LoadLibrary failed: " + dllName + ", " + e.Message);
            }
            return _plugin != null;
        }

        /// <summary>
        /// The export as a delegate of type T, or null when the library is not loaded or has no such export.
        /// </summary>
        public T GetDelegatePtr<T>(string functionName)
        {
            Delegate export;
            if (_exports.TryGetValue(functionName, out export))
            {
                return (T)(object)export;
            }
            if (_module != IntPtr.Zero)
            {
                var address = GetProcAddress(_module, functionName);
                export = address == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(address, typeof(T));
            }
            else if (_plugin != null)
            {
                foreach (var type in _plugin.GetExportedTypes())
                {
                    var method = type.GetMethod(functionName, BindingFlags.Public | BindingFlags.Static);
                    if (method != null)
                    {
                        export = Delegate.CreateDelegate(typeof(T), method);
                        break;
                    }
                }
            }
            if (export == null)
            {
                return default(T);
            }
            _exports[functionName] = export;
            return (T)(object)export;
        }

        public void Release()
        {
            if (_module != IntPtr.Zero)
            {
                FreeLibrary(_module);
                _module = IntPtr.Zero;
            }
            _plugin = null;
            _exports.Clear();
        }
    }
}
