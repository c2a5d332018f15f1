/*
 * Wraps a native render library whose exports are looked up by name through DllManager and called
 * through typed delegates. Load runs first and loads the library on Windows only; Init comes next,
 * then the render calls, and UnInit and UnLoad close it down. Every string argument, numbers
 * included, goes out as null-terminated UTF-16 bytes, and returned pointers are read back as
 * UTF-16 strings. Wrappers that reach the library catch exceptions, log them and return false, an
 * empty string or nothing. Async PNG and SVG callbacks are held in a static dictionary, keyed by a
 * caller-supplied id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Common;
using GifPlugin;
using UnityEngine;

namespace SylaTec.LO
{
    /// <summary>
    /// PPT解析渲染原生C 和 C#，Unity的接口
    /// </summary>
    public class RenderSdkApi
    {
        /// <summary>
        /// Used both to load the library file and to look up each export, so every DllManager call
        /// here passes this same name.
        /// </summary>
        static readonly string DllName = "RenderSdkToCSharp_u";

        /// <summary>
        /// PNG export signature: source, completion callback, width, height, zoom rate and object
        /// type, with each text argument as UTF-16 bytes. It returns a pointer to a UTF-16 string.
        /// </summary>
        delegate IntPtr ASyncCreateRenderPNGTaskBySourceDelegate(byte[] source, RenderTaskCallbackDelegate callback, byte[] width, byte[] height, byte[] zoomRate, byte[] objectType);

        /// <summary>
        /// Same as the PNG form without the zoom rate, and used for the SVG export.
        /// </summary>
        delegate IntPtr ASyncCreateRenderSVGTaskBySourceDelegate(byte[] source, RenderTaskCallbackDelegate callback, byte[] width, byte[] height, byte[] objectType);

        /// <summary>
        /// Four-argument form with no object type, used by ASyncCreateRenderTaskBySource for the
        /// generic async export.
        /// </summary>
        delegate IntPtr ASyncCreateRenderSvgTaskBySourceDelegate(byte[] source, RenderTaskCallbackDelegate callback, byte[] width, byte[] height);

        delegate bool InitDelegate(byte[] apppath = null);

        /// <summary>
        /// The native side calls this with the Cdecl convention when an async task ends, and
        /// SvmRenderHelper parses the text it receives as JSON.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RenderTaskCallbackDelegate(string result);

        delegate bool SetLogDirectoryDelegate(byte[] path);

        delegate bool StopAsyncTaskDelegate();

        delegate IntPtr SyncCreateRenderTaskBySourceDelegate(byte[] source, byte[] width, byte[] height);

        delegate bool UnInitDelegate();

        public static void Load()
        {
            try
            {
                string pluginPath = string.Empty;
                // In the editor the library is under the project's x86_64 plugin folder; in a
                // built player it is looked for in Plugins under the data path.
                if (Application.isEditor)
                {
                    pluginPath = Path.Combine(Application.dataPath, "Plugins/ThirdPlugins/PPTParse/x86_64");
                }
                else
                {
                    pluginPath = Path.Combine(Application.dataPath, "Plugins");
                }

                // Only Windows loads the library here; on other platforms Load has no effect.
                if (PlatformUtility.IsWindows)
                {
                    DllManager.LoadDll(pluginPath, DllName);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:Load Info:{0}", e), LogHelper.LogType.Error);
            }
        }
        
        /// <summary>
        /// 可视化设置保存日志路径的接口，调用后，在该路径列下生成RenderSdk.Log日志文件
        /// </summary>
        /// <param name="path">日志路径</param>
        /// <returns></returns>
        public static bool SetLogDirectory(string path)
        {
            bool res = false;
            try
            {
                // An empty path skips the native call and returns false.
                if (!string.IsNullOrEmpty(path))
                {
                    // A null delegate means the export was not resolved, and the method then
                    // returns false without logging.
                    var fun = DllManager.CallDllFunc(DllName, "SetLogDirectory", typeof(SetLogDirectoryDelegate)) as SetLogDirectoryDelegate;
                    if (null != fun)
                    {
                        // The trailing "\0" gives the native side a terminator, because the byte
                        // array carries no length. For example, "logs" becomes 5 UTF-16 units,
                        // which is 10 bytes.
                        byte[] byteArray = System.Text.Encoding.Unicode.GetBytes(path + "\0");
                        res = fun(byteArray);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:SetLogDirectory Path:{0} Info:{1}", path, GetResultDesc(res)), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:SetLogDirectory Info:{0}", e), LogHelper.LogType.Error);
            }
            return res;
        }

        /// <summary>
        /// 初始化Render SDK依赖资源，用于字体库加载
        /// </summary>
        /// <param name="appDir">资源文件Resouce根目录</param>
        /// <returns>true:成功 false:失败</returns>
        public static bool Init(string appDir)
        {
            bool res = false;
            try
            {
                // Needs a non-empty path to a directory that exists; otherwise it returns false
                // without calling the library.
                if (!string.IsNullOrEmpty(appDir) && Directory.Exists(appDir))
                {
                    var fun = DllManager.CallDllFunc(DllName, "Init", typeof(InitDelegate)) as InitDelegate;
                    if (null != fun)
                    {
                        byte[] byteArr = System.Text.Encoding.Unicode.GetBytes(appDir + "\0");
                        res = fun(byteArr);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:Init AppDir:{0} Info:{1}", appDir, GetResultDesc(res)), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:Init Info:{0}", e), LogHelper.LogType.Error);
            }
            return res;
        }
        /// <summary>
        /// 同步创建渲染Task，适用于渲染SVG类型,返回JSON字符串结果
        /// /// </summary>
        /// <param name="source">source为对象的渲染数据、目标对象在文件中的路径以及使用的渲染模式</param>
        /// <returns>渲染Task的Json结果</returns>
        public static string SyncCreateRenderTaskBySource(string source, float width, float height)
        {
            string res = string.Empty;
            try
            {
                // Empty source returns an empty string, and so does any exception, because the
                // catch block resets res.
                if (!string.IsNullOrEmpty(source))
                {
                    var funcPtrSync = DllManager.CallDllFunc(DllName, "CreateRenderTaskSyncBySource", typeof(SyncCreateRenderTaskBySourceDelegate)) as SyncCreateRenderTaskBySourceDelegate;
                    if (null != funcPtrSync)
                    {
                        byte[] byteArrSource = System.Text.Encoding.Unicode.GetBytes(source + "\0");
                        // Numbers go out as text from float.ToString under the current culture.
                        // For example, 12.5f is sent as the characters of "12.5" plus a
                        // terminator.
                        byte[] byteArrWidth = System.Text.Encoding.Unicode.GetBytes(width.ToString() + "\0");
                        byte[] byteArrHeight = System.Text.Encoding.Unicode.GetBytes(height.ToString() + "\0");
                        // The returned pointer is read as UTF-16 up to its first null character,
                        // and a null pointer gives null rather than an empty string.
                        IntPtr intPtr = funcPtrSync(byteArrSource, byteArrWidth, byteArrHeight);
                        res = Marshal.PtrToStringUni(intPtr);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:CreateRenderTaskSyncBySource Info:Success"), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                res = string.Empty;
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:CreateRenderTaskSyncBySoucre Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }

        /// <summary>
        /// 异步创建渲染Task，适用于渲染所有对象,返回JSON字符串结果
        /// /// </summary>
        /// <param name="source">source为对象的渲染数据、目标对象在文件中的路径以及使用的渲染模式</param>
        /// <returns>渲染Task的Json结果</returns>
        public static string ASyncCreateRenderTaskBySource(string source, RenderTaskCallbackDelegate callback, float width, float height)
        {
            string res = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(source))
                {
                    // Resolves the generic async export with the four-argument signature. The
                    // callback is passed straight through and, unlike in the PNG and SVG variants,
                    // is not stored in callbackDic.
                    var funcPtrSync = DllManager.CallDllFunc(DllName, "CreateRenderTaskASyncBySource", typeof(ASyncCreateRenderSvgTaskBySourceDelegate)) as ASyncCreateRenderSvgTaskBySourceDelegate;
                    if (null != funcPtrSync)
                    {
                        byte[] byteArrSource = System.Text.Encoding.Unicode.GetBytes(source + "\0");
                        byte[] byteArrWidth = System.Text.Encoding.Unicode.GetBytes(width.ToString() + "\0");
                        byte[] byteArrHeight = System.Text.Encoding.Unicode.GetBytes(height.ToString() + "\0");
                        IntPtr intPtr = funcPtrSync(byteArrSource, callback, byteArrWidth, byteArrHeight);
                        // The returned text is logged as the task's Guid.
                        res = Marshal.PtrToStringUni(intPtr);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource Guid:{0} Info:Success", res), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                res = string.Empty;
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }

        public static string ASyncCreateRenderTaskBySource_PNG(string uuid, string source, RenderTaskCallbackDelegate callback, float width, float height, float zoomRate, string objectType)
        {
            string res = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(source))
                {
                    // The callback is registered before the export is looked up, so it is kept
                    // even when the lookup fails. A null uuid makes the dictionary throw, which is
                    // caught and yields an empty result.
                    AddCallback(uuid, callback);
                    var funcPtrSync = DllManager.CallDllFunc(DllName, "CreateRenderTaskASyncBySource_PNG_new", typeof(ASyncCreateRenderPNGTaskBySourceDelegate)) as ASyncCreateRenderPNGTaskBySourceDelegate;
                    if (null != funcPtrSync)
                    {
                        byte[] byteArrSource = System.Text.Encoding.Unicode.GetBytes(source + "\0");
                        byte[] byteArrWidth = System.Text.Encoding.Unicode.GetBytes(width.ToString() + "\0");
                        byte[] byteArrHeight = System.Text.Encoding.Unicode.GetBytes(height.ToString() + "\0");
                        // Zoom rate is passed as text like width and height; objectType is sent as
                        // given, and a null objectType becomes just the terminator.
                        byte[] byteArrZoomRate = System.Text.Encoding.Unicode.GetBytes(zoomRate.ToString() + "\0");
                        byte[] byteArrObjectType = System.Text.Encoding.Unicode.GetBytes(objectType + "\0");
                        IntPtr intPtr = funcPtrSync(byteArrSource, callback, byteArrWidth, byteArrHeight, byteArrZoomRate, byteArrObjectType);
                        res = Marshal.PtrToStringUni(intPtr);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource_PNG Guid:{0} Info:Success", res), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                res = string.Empty;
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource_PNG Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }

        /// <summary>
        /// Called from the completion callbacks in SvmRenderHelper. Removing an absent id does
        /// nothing, but a null id throws, since there is no try block here.
        /// </summary>
        public static void RemoveCallback(string uuid)
        {
            callbackDic.Remove(uuid);
        }

        /// <summary>
        /// Holding each callback here keeps the delegate reachable by the garbage collector while
        /// native code may still call it through a function pointer. Adding an id a second time
        /// replaces the earlier delegate.
        /// </summary>
        static Dictionary<string, RenderTaskCallbackDelegate> callbackDic = new Dictionary<string, RenderTaskCallbackDelegate>();

        static void AddCallback(string uuid, RenderTaskCallbackDelegate callback)
        {
            callbackDic[uuid] = callback;
        }

        /// <summary>
        /// Mirrors the PNG variant without a zoom rate. SvmRenderHelper passes integer sizes here,
        /// which convert to float implicitly.
        /// </summary>
        public static string ASyncCreateRenderTaskBySource_SVG(string uuid, string source, RenderTaskCallbackDelegate callback, float width, float height, string objectType)
        {
            string res = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(source))
                {
                    AddCallback(uuid, callback);
                    var funcPtrSync = DllManager.CallDllFunc(DllName, "CreateRenderTaskASyncBySource_SVG_new", typeof(ASyncCreateRenderSVGTaskBySourceDelegate)) as ASyncCreateRenderSVGTaskBySourceDelegate;
                    if (null != funcPtrSync)
                    {
                        byte[] byteArrSource = System.Text.Encoding.Unicode.GetBytes(source + "\0");
                        byte[] byteArrWidth = System.Text.Encoding.Unicode.GetBytes(width.ToString() + "\0");
                        byte[] byteArrHeight = System.Text.Encoding.Unicode.GetBytes(height.ToString() + "\0");
                        byte[] byteArrObjectType = System.Text.Encoding.Unicode.GetBytes(objectType + "\0");
                        IntPtr intPtr = funcPtrSync(byteArrSource, callback, byteArrWidth, byteArrHeight, byteArrObjectType);
                        res = Marshal.PtrToStringUni(intPtr);
                        LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource_SVG Guid:{0} Info:Success", res), LogHelper.LogType.Info);
                    }
                }
            }
            catch (Exception e)
            {
                res = string.Empty;
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:ASyncCreateRenderTaskBySource_SVG Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }

        /// <summary>
        /// 停止异步执行任务，该函数主要是解决SDK在执行过程中无法退出的问题
        /// </summary>
        /// <returns></returns>
        public static bool StopAsyncTask()
        {
            bool res = false;
            try
            {
                // Resolves the StopASyncTask export, and unlike the other calls it writes no log
                // line on success.
                var funcPtrUnInit = DllManager.CallDllFunc(DllName, "StopASyncTask", typeof(StopAsyncTaskDelegate)) as StopAsyncTaskDelegate;
                if (null != funcPtrUnInit)
                {
                    res = funcPtrUnInit();
                }
            }
            catch (Exception e)
            {
                res = false;
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:StopAsyncTask Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }


        /// <summary>
        /// 逆初始化Render SDK,与初始化接口成匹配使用
        /// </summary>
        /// <returns>true:成功 false:失败</returns>
        public static bool UnInit()
        {
            bool res = false;
            try
            {
                // Pairs with Init; returns false if the export is not found or the call throws.
                var funcPtrUnInit = DllManager.CallDllFunc(DllName, "UnInit", typeof(UnInitDelegate)) as UnInitDelegate;
                if (null != funcPtrUnInit)
                {
                    res = funcPtrUnInit();
                    LogHelper.Log(string.Format("## Uni Log ## Cls:RenderSdkApi Func:UnInit Info:Success"), LogHelper.LogType.Info);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:UnInit Info:{0}", e), LogHelper.LogType.Error);
            }

            return res;
        }

        public static void UnLoad()
        {
            try
            {
                // Exceptions are logged, not rethrown, so the caller's shutdown sequence
                // continues.
                DllManager.UnLoadDll(DllName);
            }
            catch (Exception e)
            {
                LogHelper.Log(string.Format("## Uni Error ## Cls:RenderSdkApi Func:UnLoad Info:{0}", e), LogHelper.LogType.Error);
            }
        }

        /// <summary>
        /// Turns the native bool into the word written in log lines.
        /// </summary>
        static string GetResultDesc(bool res)
        {
            return res ? "Success" : "Fail";
        }
    }
}
