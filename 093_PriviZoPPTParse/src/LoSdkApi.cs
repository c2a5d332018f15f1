/*
 * Wraps a native library, loaded at run time by name, as static methods that managed code can
 * call. Load picks the library folder for the editor or for a built player and hands it to
 * DllManager; each later wrapper asks DllManager for one named export as a typed delegate, turns
 * string arguments into UTF-16 bytes, calls it and logs the outcome. Every wrapper returns false
 * or an empty string when a required argument is empty or the export is not found, so callers only
 * see a result value. Load must run before the other calls because all of them look up exports
 * under the same DllName, and UnLoad releases the library afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using PriviZo.PPTParseRender;
using GifPlugin;

namespace PriviZo.PPTParse
{
    internal class LoSdkApi
    {
        /// <summary>
        /// Used both to load the library and to look up every export, so it must match the
        /// library's file name in the folder that Load chooses.
        /// </summary>
        private const string DllName = "LoSdkToCSharp_u";

        public static void Load()
        {
            string dllPath = string.Empty;

            // In the editor the library comes from the plugin's x86_64 folder under the project's
            // asset path; in a built player it comes from the Plugins folder under the data path.
            if (Application.isEditor)
            {
                dllPath = System.IO.Path.Combine(Application.dataPath, @"Plugins\ThirdPlugins\PPTParse\x86_64");
            }
            else
            {
                dllPath = System.IO.Path.Combine(Application.dataPath, "Plugins");
            }

            DllManager.LoadDll(dllPath, DllName);

        }
        public static bool SetLogDirectory(string path)
        {
            bool isSuccess = false;

            if (!string.IsNullOrEmpty(path))
            {

                // The export is looked up again on every call; a null delegate leaves isSuccess
                // false, so a missing export looks the same as a failed call.
                Delegate func = DllManager.CallDllFunc(DllName, "SetLogDirectory", typeof(SetLogDirectoryDelegate));
                if (func != null)
                {
                    SetLogDirectoryDelegate handler = (SetLogDirectoryDelegate)func;
                    // Encoding.Unicode gives UTF-16 little-endian bytes, two per character, so a
                    // four-character path such as C:\a is sent as 8 bytes.
                    byte[] tempPath = Encoding.Unicode.GetBytes(path);
                    isSuccess = handler(tempPath);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:SetLogDirectory Path:{0} Info:{1}", path, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns only what the native Init call reports; the callback is passed on so the library
        /// can report a bool result through it.
        /// </summary>
        public static bool Init(string pptEditorPath, InitCallbackDelegate callback)
        {

            bool isSuccess = false;

            if (!string.IsNullOrEmpty(pptEditorPath))
            {

                Delegate func = DllManager.CallDllFunc(DllName, "Init", typeof(InitDelegate));
                if (func != null)
                {
                    InitDelegate handler = (InitDelegate)func;
                    byte[] tempPath = Encoding.Unicode.GetBytes(pptEditorPath);
                    isSuccess = handler(tempPath, callback);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:Init PPTEditorPath:{0} Info:{1}", pptEditorPath, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// The JSON string is passed by reference, so the log line shows its value after the native
        /// call and the caller's variable may change.
        /// </summary>
        public static bool Initsdk(ref string jsondata, InitCallbackDelegate callback)
        {
            bool isSuccess = false;
            if (!string.IsNullOrEmpty(jsondata))
            {
                Delegate func = DllManager.CallDllFunc(DllName, "Init_new", typeof(InitSdkDelegate));
                if (func != null)
                {
                    InitSdkDelegate handler = (InitSdkDelegate)func;
                    isSuccess = handler(ref jsondata, callback);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:Initsdk JsonData:{0} Info:{1}", jsondata, GetResultDesc(isSuccess));
                }
            }
            return isSuccess;
        }


        public static bool UnInit()
        {
            bool isSuccess = false;

            Delegate func = DllManager.CallDllFunc(DllName, "UnInit", typeof(UnInitDelegate));
            if (func != null)
            {
                UnInitDelegate handler = (UnInitDelegate)func;
                isSuccess = handler();
                PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:UnInit Info:{0}", GetResultDesc(isSuccess));
            }

            return isSuccess;
        }

        /// <summary>
        /// Starts a parse of filePath into savePath and returns the string the library gives back,
        /// which the log treats as the task's guid and which StopParseTask takes. The result stays
        /// empty when either path is empty or the export is missing.
        /// </summary>
        public static string CreateParseTask(string filePath, string savePath, int type,int index, MessageDelegate callback = null)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(savePath))
            {

                Delegate func = DllManager.CallDllFunc(DllName, "CreateParseTask", typeof(CreateParseTaskDelegate));
                if (func != null)
                {
                    CreateParseTaskDelegate handler = (CreateParseTaskDelegate)func;
                    byte[] tempFilePath = Encoding.Unicode.GetBytes(filePath);
                    byte[] tempSavePath = Encoding.Unicode.GetBytes(savePath);
                    // The same callback fills both the message slot and the failure slot of the
                    // native signature, so one handler receives both kinds of message.
                    IntPtr ptr = handler(tempFilePath, tempSavePath, type, index, callback, callback);

                    // PtrToStringUni reads a null-terminated UTF-16 string at the pointer and
                    // returns null when the pointer is zero.
                    result = Marshal.PtrToStringUni(ptr);

                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:CreateParseTask FilePath:{0} SavePath:{1} Type:{2} Index:{3} Info:Return guid {4}", filePath, savePath, type, index, result);
                }
            }

            return result;
        }

        /// <summary>
        /// Expects a guid as returned by CreateParseTask; an empty guid returns false without
        /// calling the library.
        /// </summary>
        public static bool StopParseTask(string guid)
        {
            bool isSuccess = false;
            if (!string.IsNullOrEmpty(guid))
            {

                Delegate func = DllManager.CallDllFunc(DllName, "StopParseTask", typeof(StopParseTaskDelegate));

                if (func != null)
                {
                    StopParseTaskDelegate handler = (StopParseTaskDelegate)func;
                    byte[] tempGuid = Encoding.Unicode.GetBytes(guid);
                    isSuccess = handler(tempGuid);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:StopParseTask Guid:{0} Info:{1}", guid, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }


        //保存到指定ppt路径
        public static bool SaveAsPPTX(string srcPath, SaveProgressDelegate processCallback, SaveCompletedDelegate completedCallback)
        { //保存ppt文件

            bool isSuccess = false;

            if (!string.IsNullOrEmpty(srcPath))
            {

                Delegate func = DllManager.CallDllFunc(DllName, "SaveAsPptx", typeof(SaveAsPPTXDelegate));
                if (func != null)
                {
                    SaveAsPPTXDelegate handler = (SaveAsPPTXDelegate)func;
                    byte[] tempPath = Encoding.Unicode.GetBytes(srcPath);
                    isSuccess = handler(tempPath, processCallback, completedCallback);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:SaveAsPPTX SrcPath:{0} Info:{1}", srcPath, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Unlike SaveAsPPTX, this version also sends saveCallBackMessage to the library. That
        /// argument is not checked, so it must be non-null or Encoding.Unicode.GetBytes throws.
        /// </summary>
        public static bool SaveAsPPTXNew(string srcPath,string saveCallBackMessage, SaveProgressDelegate processCallback, SaveCompletedDelegate completedCallback)
        { //保存ppt文件

            bool isSuccess = false;

            if (!string.IsNullOrEmpty(srcPath))
            {

                Delegate func = DllManager.CallDllFunc(DllName, "SaveAsPptx_new", typeof(SaveAsPPTXNewDelegate));
                if (func != null)
                {
                    SaveAsPPTXNewDelegate handler = (SaveAsPPTXNewDelegate)func;
                    byte[] tempPath = Encoding.Unicode.GetBytes(srcPath);
                    byte[] saveMessage = Encoding.Unicode.GetBytes(saveCallBackMessage);
                    isSuccess = handler(tempPath, saveMessage, processCallback, completedCallback);

                    // The file size is used only for the log line. If the file size cannot be read,
                    // an error is logged and the size is reported as 0 KB.
                    System.IO.FileInfo info = null;
                    long fileLength = 0;
                    try
                    {
                        info = new System.IO.FileInfo(srcPath);
                        fileLength = info.Length;
                    }
                    catch (System.Exception)
                    {
                        PLog.LogError("## Uni Error ## Cls:LoSdkApi Func:SaveAsPPTXNew GetFileInfo Failed");
                    }

                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:SaveAsPPTXNew SrcPath:{0} FileSize:{1} jsondata:{2} Info:{3}",
                        srcPath, Math.Ceiling(fileLength / 1024d) + " KB", saveCallBackMessage, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Passes a path to the library's SetPpExePath export; an empty path returns false without
        /// calling it.
        /// </summary>
        public static bool SetPPExePath(string path)
        {

            bool isSuccess = false;

            if (!string.IsNullOrEmpty(path))
            {
                Delegate func = DllManager.CallDllFunc(DllName, "SetPpExePath", typeof(SetPPExePathDelegate));
                if (func != null)
                {
                    SetPPExePathDelegate handler = (SetPPExePathDelegate)func;
                    byte[] tempPath = Encoding.Unicode.GetBytes(path);
                    isSuccess = handler(tempPath);
                    PLog.LogFormat("## Uni Log ## Cls:LoSdkApi Func:SetPPExePath Path:{0} Info:{1}", path, GetResultDesc(isSuccess));
                }
            }

            return isSuccess;
        }


        public static void UnLoad()
        {
            // After this the export lookups that the other wrappers make all depend on Load being
            // called again.
            DllManager.UnLoadDll(DllName);
        }

        /// <summary>
        /// Turns a wrapper's bool result into the word written in its log line.
        /// </summary>
        private static string GetResultDesc(bool res)
        {
            if (!res)
            {
                return "Fail";
            }
            return "Success";
        }


        //C++回调委托
        //传递过去 Progress中进度
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SaveProgressDelegate(int progress);

        /// <summary>
        /// Completion callback for the save calls; the message arrives by reference from native
        /// code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SaveCompletedDelegate(ref string msg);

        /// <summary>
        /// Passed through Init and Initsdk; native code calls it with a single bool.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void InitCallbackDelegate(bool result);


        /// <summary>
        /// Used for both the message slot and the failure slot of CreateParseTask.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageDelegate(string msg);

       
        /// <summary>
        /// The private delegates below mirror the native export signatures, all using Cdecl. Path
        /// and guid arguments are byte arrays holding the UTF-16 text built by the wrappers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool SetLogDirectoryDelegate(byte[] path);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool InitDelegate(byte[] pptEditorPath, InitCallbackDelegate callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool InitSdkDelegate(ref string jsondata, InitCallbackDelegate callback);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool UnInitDelegate();


        /// <summary>
        /// Returns a pointer to UTF-16 text that CreateParseTask reads with Marshal.PtrToStringUni;
        /// the two callbacks come after the type and index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr CreateParseTaskDelegate(byte[] filePath, byte[] savePath,  int type, int index,MessageDelegate callback, MessageDelegate failedCallback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool StopParseTaskDelegate(byte[] guid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool SaveAsPPTXDelegate(byte[] srcPath, SaveProgressDelegate processCallback, SaveCompletedDelegate completedCallback);

        /// <summary>
        /// Same as SaveAsPPTXDelegate with the extra UTF-16 message bytes in second place, matching
        /// the SaveAsPptx_new export that SaveAsPPTXNew looks up.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool SaveAsPPTXNewDelegate(byte[] srcPath, byte[] saveCallBackMessage, SaveProgressDelegate processCallback, SaveCompletedDelegate completedCallback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool SetPPExePathDelegate(byte[] path);
    }
}
