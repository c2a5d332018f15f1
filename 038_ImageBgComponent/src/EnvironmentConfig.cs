/*
 * Supplies per-user folder paths for config, temp, scenes, downloads, screenshots, chapters,
 * settings and guides under one roaming root, plus a few system values. The root is the
 * ApplicationData folder plus the product name when PlatformUtility.IsWindows is true, and
 * otherwise Unity's temporary cache path plus the product name. Each folder getter creates its
 * directory if missing before returning the path, so callers can write into it at once. Each
 * setter only replaces the stored path and leaves creation to the next read. The OS version and
 * system drive are computed on first read and cached.
 */
using System.IO;
using UnityEngine;

namespace ImageBgComponent
{
    public class EnvironmentConfig
    {
        /// <summary>
        /// Fixed under StreamingAssets and returned without creating anything, unlike the folder
        /// getters below.
        /// </summary>
        private static string defaultActionFilePath = $"{Application.streamingAssetsPath}/Config/DefaultAction.ini";

        /// <summary>
        /// Static initializers run in text order; this field must stay above the folder paths,
        /// because RoamingPath returns it on Windows and they are built from RoamingPath.
        /// </summary>
        private static string roamingPath = Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.ApplicationData), Application.productName);

        public static string RoamingPath
        {
            get
            {
                // Evaluated on every read; on Windows it returns the field computed at
                // initialization rather than rebuilding the path.
                if (PlatformUtility.IsWindows)
                {
                    return roamingPath;
                }
                
                // On other platforms the root is rebuilt from Application.temporaryCachePath on
                // each read.
                return System.IO.Path.Combine(Application.temporaryCachePath, Application.productName);
            }
        }

        /// <summary>
        /// This and the paths below are computed once at class initialization from RoamingPath and
        /// change only through their own setters.
        /// </summary>
        private static string configPath = Path.Combine(RoamingPath, "Config");

        private static string tempDirectoryPath = Path.Combine(RoamingPath, "Temp");

        private static string sceneDirectoryPath = Path.Combine(RoamingPath, "Scene");

        private static string recordDownload = Path.Combine(RoamingPath, "RecordDownload");

        private static string exeDownload = Path.Combine(RoamingPath, "EXE");

        private static string imageSceneDirectoryPath = Path.Combine(RoamingPath, "ImageScene");

        private static string sceneScreenshot = Path.Combine(RoamingPath, "SceneScreenshot");

        private static string chaptersDirectoryPath = Path.Combine(RoamingPath, "Chapters");

        /// <summary>
        /// Nested under Chapters but stored separately, so setting ChapterDirectoryPath does not
        /// change it.
        /// </summary>
        private static string chaptersCachePath = Path.Combine(RoamingPath, "Chapters", "Cache");

        private static string settingPath = Path.Combine(RoamingPath, "Setting");

        public static string ConfigPath
        {
            get
            {
                // Double-checked creation: the cheap existence test runs first, and a second test
                // under the lock keeps two threads from both creating the folder; the lock is
                // taken on the path string currently held.
                if (!Directory.Exists(configPath))
                {
                    lock (configPath)
                    {
                        if (!Directory.Exists(configPath))
                        {
                            Directory.CreateDirectory(configPath);
                        }
                    }
                }
                return configPath;
            }
            set
            {
                // Only stores the path; the directory is created on the next get.
                configPath = value;
            }
        }

        /// <summary>
        /// Has no setter, so the Temp folder always stays under the root chosen at initialization.
        /// </summary>
        public static string TempDirectoryPath
        {
            get
            {
                if (!Directory.Exists(tempDirectoryPath))
                {
                    lock (tempDirectoryPath)
                    {
                        if (!Directory.Exists(tempDirectoryPath))
                        {
                            Directory.CreateDirectory(tempDirectoryPath);
                        }
                    }
                }
                return tempDirectoryPath;
            }
        }

        public static string SceneDirectoryPath
        {
            get
            {
                if (!Directory.Exists(sceneDirectoryPath))
                {
                    lock (sceneDirectoryPath)
                    {
                        if (!Directory.Exists(sceneDirectoryPath))
                        {
                            Directory.CreateDirectory(sceneDirectoryPath);
                        }
                    }
                }
                return sceneDirectoryPath;
            }
            set
            {
                sceneDirectoryPath = value;
            }
        }

        public static string RecordDownloadDirectoryPath
        {
            get
            {
                if (!Directory.Exists(recordDownload))
                {
                    lock (recordDownload)
                    {
                        if (!Directory.Exists(recordDownload))
                        {
                            Directory.CreateDirectory(recordDownload);
                        }
                    }
                }
                return recordDownload;
            }
            set
            {
                recordDownload = value;
            }
        }

        public static string EXEDownloadDirectoryPath
        {
            get
            {
                if (!Directory.Exists(exeDownload))
                {
                    lock (exeDownload)
                    {
                        if (!Directory.Exists(exeDownload))
                        {
                            Directory.CreateDirectory(exeDownload);
                        }
                    }
                }
                return exeDownload;
            }
            set
            {
                exeDownload = value;
            }
        }

        public static string ImageSceneDirectoryPath
        {
            get
            {
                if (!Directory.Exists(imageSceneDirectoryPath))
                {
                    lock (imageSceneDirectoryPath)
                    {
                        if (!Directory.Exists(imageSceneDirectoryPath))
                        {
                            Directory.CreateDirectory(imageSceneDirectoryPath);
                        }
                    }
                }
                return imageSceneDirectoryPath;
            }
            set
            {
                imageSceneDirectoryPath = value;
            }
        }

        public static string SceneScreenshot
        {
            get
            {
                if (!Directory.Exists(sceneScreenshot))
                {
                    lock (sceneScreenshot)
                    {
                        if (!Directory.Exists(sceneScreenshot))
                        {
                            Directory.CreateDirectory(sceneScreenshot);
                        }
                    }
                }
                return sceneScreenshot;
            }
            set
            {
                sceneScreenshot = value;
            }
        }

        public static string ChapterDirectoryPath
        {
            get
            {
                if (!Directory.Exists(chaptersDirectoryPath))
                {
                    lock (chaptersDirectoryPath)
                    {
                        if (!Directory.Exists(chaptersDirectoryPath))
                        {
                            Directory.CreateDirectory(chaptersDirectoryPath);
                        }
                    }
                }
                return chaptersDirectoryPath;
            }
            set
            {
                chaptersDirectoryPath = value;
            }
        }

        public static string ChapterCachePath
        {
            get
            {
                if (!Directory.Exists(chaptersCachePath))
                {
                    lock (chaptersCachePath)
                    {
                        if (!Directory.Exists(chaptersCachePath))
                        {
                            // Directory.CreateDirectory also creates missing parent folders, so
                            // this works before the Chapters folder exists.
                            Directory.CreateDirectory(chaptersCachePath);
                        }
                    }
                }
                return chaptersCachePath;
            }
            set
            {
                chaptersCachePath = value;
            }
        }

        public static string SettingPath
        {
            get
            {
                // Checks and creates without the lock the other getters use; CreateDirectory does
                // nothing when the folder already exists, so two callers racing here both end with
                // the folder present.
                if (!Directory.Exists(settingPath))
                {
                    Directory.CreateDirectory(settingPath);
                }
                return settingPath;
            }
            set
            {
                settingPath = value;
            }
        }

        /// <summary>
        /// Appends a parent step to Unity's data folder without normalizing it, so the string ends
        /// in "/../".
        /// </summary>
        public static string CurrentDirectory => Application.dataPath + "/../";

        public static string DefaultActionFilePath => defaultActionFilePath;

        private static string systemDiskPath = string.Empty;

        public static string SystemDiskPath
        {
            get
            {
                // Filled once; ExpandEnvironmentVariables returns the text unchanged when the
                // variable is undefined, and that text is non-empty, so it is cached either way.
                if (string.IsNullOrEmpty(systemDiskPath))
                {
                    systemDiskPath = global::System.Environment.ExpandEnvironmentVariables("%SystemDrive%\\");
                }
                return systemDiskPath;
            }
        }

        /// <summary>
        /// Declared after roamingPath, so RoamingPath already has its value when this initializer
        /// runs.
        /// </summary>
        private static string guiderDirectoryPath = Path.Combine(RoamingPath, "NewGuider");

        public static string GuiderDirectoryPath
        {
            get
            {
                // Like SettingPath, the folder is created without a lock.
                if (!Directory.Exists(guiderDirectoryPath))
                {
                    Directory.CreateDirectory(guiderDirectoryPath);
                }
                return guiderDirectoryPath;
            }
            set
            {
                guiderDirectoryPath = value;
            }
        }

        private static string mOSVersionString = string.Empty;

        public static string OSVersionString
        {
            get
            {
                if (string.IsNullOrEmpty(mOSVersionString))
                {
                    mOSVersionString = GetOSVersion();
                }
                return mOSVersionString;
            }
        }

        private static string GetOSVersion()
        {
            string result = global::System.Environment.OSVersion.VersionString;
            // Builds a key from the major and minor version: major 6 and minor 1 give "6.1", which
            // maps to "Windows7".
            string versionNumber = global::System.Environment.OSVersion.Version.Major + "." + global::System.Environment.OSVersion.Version.Minor;
            switch (versionNumber)
            {
                // Keys are compared as exact strings, so "10.0" matches and any pair not listed
                // falls through.
                case "5.0":
                    result = "Windows2000";
                    break;
                case "5.1":
                    result = "WindowsXP";
                    break;
                case "5.2":
                    result = "Windows2003";
                    break;
                case "6.0":
                    result = "Windows2008";
                    break;
                case "6.1":
                    result = "Windows7";
                    break;
                case "6.2":
                    result = "Windows8";
                    break;
                case "6.3":
                    result = "Windows8.1";
                    break;
                case "10.0":
                    result = "Windows10";
                    break;
            }
            // An unmatched key, such as "6.4", keeps the full OSVersion.VersionString read at the
            // start.
            return result;
        }
    }
}
