// Stands in for Unity's UnityEngine.Application: a Linux player whose data folder is the project's Assets/ (the Player may set another).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _dataPath;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isEditor { get { return false; } }

        /// <summary>The Assets/ folder: UNITY_DATA_PATH when set, else the nearest Assets/ above the working folder or the program.</summary>
        public static string dataPath
        {
            get { return _dataPath ?? (_dataPath = FindDataPath()); }
            set { _dataPath = value; }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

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
