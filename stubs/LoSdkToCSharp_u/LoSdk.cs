// Stands in for the native LoSdkToCSharp_u.dll's exports that 093's LoSdkApi looks up (SetLogDirectory, SetPpExePath,
// Init, Init_new, UnInit, CreateParseTask, StopParseTask, SaveAsPptx_new), as a managed plug-in: strings come in as UTF-16 bytes, the
// conversion of a deck runs as a ParseTask on its own thread and reports to the message callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NativePlugins
{
    public static class LoSdk
    {
        private static readonly Dictionary<string, ParseTask> Tasks = new Dictionary<string, ParseTask>();
        /// <summary>
        /// Where each task logs the messages it sends (none when not set).
        /// </summary>
        internal static string LogDirectory;
        private static IntPtr _lastGuid = IntPtr.Zero;

        public static bool SetLogDirectory(byte[] path)
        {
            LogDirectory = Encoding.Unicode.GetString(path);
            return true;
        }

        /// <summary>
        /// The SDK's helper for old decks; LibreOffice reads them itself here, so nothing is kept.
        /// </summary>
        public static bool SetPpExePath(byte[] path)
        {
            return true;
        }

        public static bool Init(byte[] pptEditorPath, Delegate callback)
        {
            return StartInit(callback);
        }

        /// <summary>
        /// The settings come as JSON; of them the log folder ("log_path") is used here.
        /// </summary>
        public static bool Init_new(ref string jsondata, Delegate callback)
        {
            Match logPath = Regex.Match(jsondata, "\"log_path\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            if (logPath.Success)
            {
                LogDirectory = ToLocalPath(Regex.Unescape(logPath.Groups[1].Value));
            }
            return StartInit(callback);
        }

        /// <summary>
        /// The engine is ready when LibreOffice is installed; the result comes back through the
        /// callback later, as the engine's start does.
        /// </summary>
        private static bool StartInit(Delegate callback)
        {
            ThreadPool.QueueUserWorkItem(state => callback?.DynamicInvoke(ParseTask.FindOffice() != null));
            return true;
        }

        public static bool UnInit()
        {
            lock (Tasks)
            {
                foreach (var task in Tasks.Values)
                {
                    task.Stop();
                }
                Tasks.Clear();
            }
            return true;
        }

        /// <summary>
        /// Starts converting filePath into one flat ODP file a page under savePath (only page index,
        /// one-based, when index is above 0); the task's id comes back as a UTF-16 string the SDK
        /// keeps until the next call.
        /// </summary>
        public static IntPtr CreateParseTask(byte[] filePath, byte[] savePath, int type, int index, Delegate callback, Delegate failedCallback)
        {
            string guid = Guid.NewGuid().ToString("N");
            var task = new ParseTask(ToLocalPath(Encoding.Unicode.GetString(filePath)), ToLocalPath(Encoding.Unicode.GetString(savePath)), guid, index, callback, failedCallback);
            lock (Tasks)
            {
                Tasks[guid] = task;
                if (_lastGuid != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_lastGuid);
                }
                _lastGuid = Marshal.StringToHGlobalUni(guid);
            }
            task.Start();
            return _lastGuid;
        }

        public static bool StopParseTask(byte[] guid)
        {
            ParseTask task;
            lock (Tasks)
            {
                if (!Tasks.TryGetValue(Encoding.Unicode.GetString(guid), out task))
                {
                    return false;
                }
                Tasks.Remove(Encoding.Unicode.GetString(guid));
            }
            task.Stop();
            return true;
        }

        /// <summary>
        /// Starts saving the ODP at srcPath as the .pptx the save message (JSON) names in "output"; progress and the
        /// answer come through the callbacks.
        /// </summary>
        public static bool SaveAsPptx_new(byte[] srcPath, byte[] saveCallBackMessage, Delegate processCallback, Delegate completedCallback)
        {
            new SaveTask(ToLocalPath(Encoding.Unicode.GetString(srcPath)), Encoding.Unicode.GetString(saveCallBackMessage), processCallback, completedCallback).Start();
            return true;
        }

        /// <summary>
        /// The SDK is given Windows paths; here they are this system's.
        /// </summary>
        internal static string ToLocalPath(string path)
        {
            return Path.DirectorySeparatorChar == '\\' ? path : path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
