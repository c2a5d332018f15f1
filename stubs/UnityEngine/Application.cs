// Stands in for Unity's UnityEngine.Application: a Linux player whose data folder is the project's Assets/ (the Player may set another).
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;

namespace UnityEngine
{
    public static class Application
    {
        private static string _dataPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>A log handler that logs does not start the handlers again.</summary>
        [ThreadStatic]
        private static bool s_InLogHandler;

        private static readonly Queue<Action> s_MainThreadLogs = new Queue<Action>();

        /// <summary>The thread that runs the frame loop (set when the player starts).</summary>
        internal static int mainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>logMessageReceivedThreaded at once; logMessageReceived on the main thread (a message from another thread waits for the next frame).</summary>
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (s_InLogHandler)
            {
                return;
            }
            LogCallback threaded = logMessageReceivedThreaded;
            if (threaded != null)
            {
                s_InLogHandler = true;
                try
                {
                    threaded(condition, stackTrace, type);
                }
                finally
                {
                    s_InLogHandler = false;
                }
            }
            if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
            {
                lock (s_MainThreadLogs)
                {
                    s_MainThreadLogs.Enqueue(() => RaiseMainThreadLog(condition, stackTrace, type));
                }
                return;
            }
            RaiseMainThreadLog(condition, stackTrace, type);
        }

        private static void RaiseMainThreadLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null && !s_InLogHandler)
            {
                s_InLogHandler = true;
                try
                {
                    handler(condition, stackTrace, type);
                }
                finally
                {
                    s_InLogHandler = false;
                }
            }
        }

        /// <summary>Called by the frame loop: logMessageReceived for the messages other threads logged.</summary>
        internal static void FlushThreadLogs()
        {
            while (true)
            {
                Action next;
                lock (s_MainThreadLogs)
                {
                    if (s_MainThreadLogs.Count == 0)
                    {
                        return;
                    }
                    next = s_MainThreadLogs.Dequeue();
                }
                next();
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isMobilePlatform { get { return false; } }

        public static bool isFocused { get { return true; } }

        public static bool runInBackground { get; set; }

        /// <summary>Kept as set; the frame loop does not wait for it (see PlayerLoopHost.RunFrame).</summary>
        public static int targetFrameRate { get; set; } = -1;

        public static string unityVersion { get { return "2019.4.40f1"; } }

        /// <summary>UNITY_COMPANY_NAME when set, else Unity's default.</summary>
        public static string companyName
        {
            get { return Environment.GetEnvironmentVariable("UNITY_COMPANY_NAME") ?? "DefaultCompany"; }
        }

        /// <summary>UNITY_PRODUCT_NAME when set, else the framework's name (its StreamingAssets folder).</summary>
        public static string productName
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PRODUCT_NAME") ?? "3DFramework"; }
        }

        /// <summary>The Assets/ folder: UNITY_DATA_PATH when set, else the nearest Assets/ above the working folder or the program.</summary>
        public static string dataPath
        {
            get { return _dataPath ?? (_dataPath = FindDataPath()); }
            set { _dataPath = value; }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>As a Linux player: UNITY_PERSISTENT_DATA_PATH when set, else ~/.config/unity3d/company/product (made if missing).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                    if (string.IsNullOrEmpty(config))
                    {
                        config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                    }
                    path = Path.Combine(Path.Combine(Path.Combine(config, "unity3d"), companyName), productName);
                }
                Directory.CreateDirectory(path);
                return Path.GetFullPath(path).Replace('\\', '/');
            }
        }

        /// <summary>As a Linux player: the temp folder's company/product folder (made if missing).</summary>
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.Combine(Path.GetTempPath(), companyName), productName);
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>Asks the player to quit at the end of the frame (OnApplicationQuit, then every object destroyed).</summary>
        public static void Quit()
        {
            PlayerLoopHost.quitRequested = true;
        }

        /// <summary>Logged, not opened: this player starts no browser.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        private static string FindDataPath()
        {
            string fromEnv = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (!string.IsNullOrEmpty(fromEnv))
            {
                return Path.GetFullPath(fromEnv).Replace('\\', '/');
            }
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Assets");
                    if (Directory.Exists(candidate))
                    {
                        return candidate.Replace('\\', '/');
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        }
    }
}
