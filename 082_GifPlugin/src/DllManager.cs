/*
 * Loads native libraries and resolves their functions as delegates by library and function name.
 * On Windows, LoadDll loads a DLL from a folder with the kernel32 loader and caches its handle in
 * _dllDic. On other platforms it loads the managed assembly of that name into _pluginDic instead.
 * CallDllFunc checks _pluginDic first and falls back to GetProcAddress on a cached handle, so a
 * library has to be loaded before its functions can be resolved. UnLoadDll forgets both kinds of
 * entry and frees the native handle. Both dictionaries are static and shared by every caller
 * without locking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace GifPlugin
{
    public class DllManager
    {
        /// <summary>
        /// Keys are bare library names without ".dll", each mapped to a handle from LoadLibrary;
        /// UnLoadDll removes an entry before freeing the handle it holds.
        /// </summary>
        private static Dictionary<string, IntPtr> _dllDic = new Dictionary<string, IntPtr>();

        /// <summary>
        /// Off Windows there is no Windows library loader: a library is the managed plug-in of the
        /// same name beside the program, whose public static methods are its exports.
        /// </summary>
        private static Dictionary<string, Assembly> _pluginDic = new Dictionary<string, Assembly>();

        /// <summary>
        /// Covers both the built Windows player and the Windows editor; every other platform takes
        /// the managed plug-in path.
        /// </summary>
        private static bool IsWindows
        {
            get { return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor; }
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibrary(IntPtr lib);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        static extern IntPtr GetProcAddress(IntPtr lib, String funcName);


        /// <summary>
        /// Adds a folder to the Windows DLL search path, so libraries that the loaded DLL depends
        /// on can be found beside it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetDllDirectory", CharSet = CharSet.Unicode)]
        static extern bool SetDllDirectory(string dir);
        /// <summary>
        /// Loads a library from the given folder once per name and caches its handle. Returns
        /// IntPtr.Zero on empty arguments, a missing file or a failed load, and off Windows, where the
        /// managed plug-in of that name is loaded and kept by name instead.
        /// </summary>
        public static IntPtr LoadDll(string dllPath, string dllName)
        {
            IntPtr hLib = IntPtr.Zero;

            if (String.IsNullOrEmpty(dllPath) || String.IsNullOrEmpty(dllName))
            {
                return hLib;
            }

            if (!IsWindows)
            {
                // A name that is already loaded is not loaded again, and a failed load leaves no
                // entry, so a later call retries it.
                if (!_pluginDic.ContainsKey(dllName))
                {
                    try
                    {
                        // The assembly is looked up by name only; dllPath is only required to be
                        // non-empty on this path.
                        _pluginDic.Add(dllName, Assembly.Load(new AssemblyName(dllName)));
                    }
                    catch (Exception e)
                    {
                        Debug.Log("LoadLibrary Failed !! " + dllName + " " + e.Message);
                    }
                }
                return hLib;
            }

            // This runs before LoadLibrary so that the library's own dependencies in the same
            // folder resolve during the load.
            SetDllDirectory(dllPath);

            // For example, "C:/app/Plugins/" and "NativeImageComponent" give
            // "C:/app/Plugins/NativeImageComponent.dll".
            string fullPath = Path.Combine(dllPath, dllName + ".dll");

            Debug.Log(" ## Uni Output ## cls:DllManager func:LoadDll info: dll fullPath " + fullPath);

            if (File.Exists(fullPath))
            {
                if (!_dllDic.ContainsKey(dllName))
                {
                    hLib = LoadLibrary(fullPath);


                    if (hLib != IntPtr.Zero)
                    {
                        Debug.Log("## Uni Output ## cls：DllManager func: LoadDll info: load lib " + fullPath);
                        _dllDic.Add(dllName, hLib);
                    }
                    else
                    {
                        Debug.Log("LoadLibrary Failed !! "+fullPath);
                    }
                }
                else
                {
                    // A repeat call returns the cached handle without calling LoadLibrary again,
                    // so each name holds one load that UnLoadDll frees once.
                    hLib = _dllDic[dllName];
                }
            }
            else
            {
                Debug.Log("LoadDll False:" + dllPath + ":" + dllName+fullPath);
            }

            return hLib;
        }

        /// <summary>
        /// Returns IntPtr.Zero for unknown names and for every managed plug-in, since those are
        /// kept only in _pluginDic.
        /// </summary>
        public static IntPtr GetDll(string dllName)
        {
            IntPtr hLib = IntPtr.Zero;
            if (_dllDic != null && _dllDic.ContainsKey(dllName))
            {
                hLib = _dllDic[dllName];
            }

            return hLib;
        }

        /// <summary>
        /// On the managed path this only forgets the assembly entry; FreeLibrary is called only
        /// when a native handle was cached.
        /// </summary>
        public static void UnLoadDll(string dllName)
        {
            IntPtr hLib = GetDll(dllName);
            _pluginDic.Remove(dllName);
            if (_dllDic != null && _dllDic.ContainsKey(dllName))
            {
                _dllDic.Remove(dllName);
            }

            if (hLib != IntPtr.Zero)
            {
                FreeLibrary(hLib);
            }
        }

        public static Delegate CallDllFunc(string dllName, string funcName, Type t)
        {
            Assembly plugin;
            // A loaded managed plug-in takes precedence, and the first exported type, in
            // GetExportedTypes order, that has a public static method of that name wins;
            // CreateDelegate throws if that method does not match the delegate type t.
            if (_pluginDic.TryGetValue(dllName, out plugin))
            {
                foreach (var type in plugin.GetExportedTypes())
                {
                    var method = type.GetMethod(funcName, BindingFlags.Public | BindingFlags.Static);
                    if (method != null)
                    {
                        return Delegate.CreateDelegate(t, method);
                    }
                }
                return null;
            }
            IntPtr hLib = GetDll(dllName);
            if (hLib != IntPtr.Zero)
            {
                // Resolves the export by its exact name, with t giving the signature and calling
                // convention used for the returned delegate.
                IntPtr ptr = GetProcAddress(hLib, funcName);
                if (ptr != IntPtr.Zero)
                {
                    return Marshal.GetDelegateForFunctionPointer(ptr, t);
                }
                else
                {
                    int er = Marshal.GetLastWin32Error();
                }
            }

            return null;
        }
    }
}
