/*
 * Wraps three functions of the "NativeImageComponent" library through DllManager. Init picks the
 * plug-in folder and loads the library; UnInit unloads it. Each call resolves its function again
 * through CallDllFunc and passes path and name strings as UTF-8 byte arrays. When the library or
 * function cannot be resolved, the calls do nothing, and GetBits returns null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;

namespace GifPlugin
{
    public class ImagePlugin
    {
        /// <summary>
        /// The delegate is marshalled to native code as a StdCall function pointer, so the caller
        /// has to keep the delegate instance referenced for as long as native code may call it.
        /// </summary>
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall)]
        public delegate void OnGifFrameLoadedDelegate(IntPtr ptr);

        /// <summary>
        /// bAbort is passed by reference, so native code and the caller share the same int.
        /// </summary>
        public delegate void AsyncLoadGifDelegate(byte[] path, byte[] name, OnGifFrameLoadedDelegate callback,
            ref int bAbort);

        public delegate void SaveFrameLocalDelegate(byte[] path, byte[] name, byte[] data, int width, int height,
            int pitch, int bpp);

        public delegate byte[] GetBitsDelegate();

        public static void Init()
        {
            string dllPath = String.Empty;
            if (UnityEngine.Application.isEditor)
            {
                // An IntPtr of 4 bytes means a 32-bit process, which uses the x86 folder in the
                // editor; otherwise the editor uses x86_64.
                if (IntPtr.Size == 4)
                {
                    dllPath = Path.Combine(UnityEngine.Application.dataPath, "Plugins/ImagePlugin/x86/");
                }
                else
                {
                    dllPath = Path.Combine(UnityEngine.Application.dataPath, "Plugins/ImagePlugin/x86_64/");
                }
            }
            else
            {
                // A built player looks in the Plugins folder under its data path.
                dllPath = Path.Combine(UnityEngine.Application.dataPath, "Plugins/");
            }
            UnityEngine.Debug.Log("## Uni Output ## cls:ImagePlugin func:Init info: Image Plugin Path " + dllPath);
            // A missing folder leaves the library unloaded, so every later call resolves nothing
            // and does nothing.
            if(!Directory.Exists(dllPath)) {
                return;
            }
            DllManager.LoadDll(dllPath, "NativeImageComponent");
        }
        public static void UnInit()
        {
            DllManager.UnLoadDll("NativeImageComponent");
        }

        public static void AsyncLoadGif(string path, string name, OnGifFrameLoadedDelegate callback, ref int bAbort)
        {
            string fullPath = Path.Combine(path, name);
            // Existence is checked on the joined path, but the native function receives the folder
            // and the name separately.
            if (File.Exists(fullPath))
            {
                AsyncLoadGifDelegate gifCall =
                    DllManager.CallDllFunc("NativeImageComponent", "AsyncLoadGif", typeof(AsyncLoadGifDelegate)) as
                        AsyncLoadGifDelegate;

                byte[] pathBytes = Encoding.UTF8.GetBytes(path);
                byte[] nameBytes = Encoding.UTF8.GetBytes(name);
                if (gifCall != null)
                {
                    gifCall(pathBytes, nameBytes, callback, ref bAbort);
                }
            }
            else
            {
                UnityEngine.Debug.Log("## Uni Output ## cls: func:AsyncLoadGif info: ");
            }
        }

        public static void SaveFrameLocal(string path, string name, byte[] data, int width, int height, int pitch, int bpp)
        {
            // An empty name returns before the library is touched; a null path is not checked
            // here.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            SaveFrameLocalDelegate saveFile = DllManager.CallDllFunc("NativeImageComponent", "SaveFrameLocal", typeof(SaveFrameLocalDelegate)) as SaveFrameLocalDelegate;
            
            byte[] pathBytes = Encoding.UTF8.GetBytes(path);
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            if (saveFile != null)
            {
                saveFile(pathBytes, nameBytes, data, width, height, pitch, bpp);
            }

        }

        public static byte[] GetBits()
        {
            byte[] rst = null;
            GetBitsDelegate getBits =
                DllManager.CallDllFunc("NativeImageComponent", "GetBits", typeof(GetBitsDelegate)) as
                    GetBitsDelegate;
            if (getBits != null)
            {
                rst = getBits();
            }

            return rst;
        }
    }
}
