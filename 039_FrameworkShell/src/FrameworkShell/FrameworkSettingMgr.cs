/*
 * Holds the framework's global settings as a lazily created singleton wrapping one
 * SettingJsonData, loaded from JSON by Init and saved by WriteStringToFile(). Until Init runs, the
 * bool properties read false and ignore writes, and the list properties return fresh empty lists
 * that are not kept, so Init must come first. On iOS and Android a writable copy under
 * persistentDataPath takes precedence over streamingAssets and is created on first load; other
 * platforms use the streamingAssets file directly. GetAssemblyList and GetFilterList turn the
 * stored names into loaded assemblies and types for startup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace FrameworkShell
{
    /// <summary>
    /// 框架全局配置
    /// </summary>
    internal class FrameworkSettingMgr
    {
        private static FrameworkSettingMgr mInstance = null;

        /// <summary>
        /// Appended to streamingAssetsPath or persistentDataPath, so it starts with a slash.
        /// </summary>
        private static readonly string SETTING_CONFIG_PATH = "/3DFramework/Config/SettingConfig.json";
        private SettingJsonData mSetting;

        public static FrameworkSettingMgr GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new FrameworkSettingMgr();
            }

            return mInstance;
        }

        private  FrameworkSettingMgr()
        {
        }

        public bool ShowLog
        {
            get
            {
                if (mSetting == null)
                {
                    return false;
                }

                return mSetting.ShowLog;
            }
            set
            {
                if (mSetting == null)
                {
                    return;
                }

                mSetting.ShowLog = value;
            }
        }

        public bool WhiteListMode
        {
            get
            {
                if (mSetting == null)
                {
                    return false;
                }

                return mSetting.WhiteListMode;
            }
            set
            {
                if (mSetting == null)
                {
                    return;
                }

                mSetting.WhiteListMode = value;
            }
        }

        public List<string> FilterTypeList
        {
            get
            {
                if (mSetting == null)
                {
                    // A fresh list on each call while settings aren't loaded, so items added to it
                    // are lost.
                    return new List<string>();
                }

                // A null list left by deserialization is replaced and kept, so callers can add to
                // the returned list directly.
                if (mSetting.FilterTypeList == null)
                {
                    mSetting.FilterTypeList = new List<string>();
                }

                return mSetting.FilterTypeList;
            }
        }

        public List<string> AssemblyWhiteList
        {
            get
            {
                if (mSetting == null)
                {
                    return new List<string>();
                }

                if (mSetting.AssemblyWhiteList == null)
                {
                    mSetting.AssemblyWhiteList = new List<string>();
                }

                return mSetting.AssemblyWhiteList;
            }
        }

        public List<string> AssemblyBlackList
        {
            get
            {
                if (mSetting == null)
                {
                    return new List<string>();
                }

                if (mSetting.AssemblyBlackList == null)
                {
                    mSetting.AssemblyBlackList = new List<string>();
                }

                return mSetting.AssemblyBlackList;
            }
        }

        public void Init()
        {
            // path is the file to read; path4Write is the persistent copy, set only on iOS and
            // Android.
            string path = null;
            string path4Write = null;
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android)
            {
                path4Write = Application.persistentDataPath + SETTING_CONFIG_PATH;
                if (File.Exists(path4Write))
                {
                    path = path4Write;
                }
            }

            // Falls back to streamingAssets on other platforms and on a first mobile start with no
            // persistent copy.
            if (string.IsNullOrEmpty(path))
            {
                path = Application.streamingAssetsPath + SETTING_CONFIG_PATH;
            }

            string strJson = LoadConfig(path);
            // A missing, unreadable or timed-out file leaves defaults rather than null, so a later
            // save writes a full default file.
            if (string.IsNullOrEmpty(strJson))
            {
                mSetting = new SettingJsonData();
                Debug.Log("SettingConfig is not exist or is empty");
                return;
            }

            try
            {
                mSetting = JsonConvert.DeserializeObject<SettingJsonData>(strJson);
                if (Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.platform == RuntimePlatform.Android)
                {
                    // Copies the packed settings out once so later reads use the writable file and
                    // WriteStringToFile() saves where the next Init reads.
                    if (!File.Exists(path4Write))
                    {
                        string newStr = JsonConvert.SerializeObject(mSetting);
                        WriteStringToFile(path4Write, newStr);
                    }
                }
            }
            catch (Exception e)
            {
                // A parse error is only logged; mSetting stays as it was, null on a first call, so
                // the properties fall back to their defaults.
                Debug.Log("e:" + e.Message);
            }
        }

        public void AddBlackList(List<string> lstBlack)
        {
            if (lstBlack == null)
            {
                return;
            }

            // Adds each new name once; names already present and duplicates inside lstBlack are
            // skipped, and nothing is removed.
            foreach (var black in lstBlack)
            {
                if (!AssemblyBlackList.Contains(black))
                {
                    AssemblyBlackList.Add(black);
                }
            }
        }

        public bool WriteStringToFile()
        {
            string path = string.Empty;
            // Mirrors Init's read location, so saved settings are the ones the next Init prefers.
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + SETTING_CONFIG_PATH;
            }
            else
            {
                path = Application.streamingAssetsPath + SETTING_CONFIG_PATH;
            }

            string newStr = JsonConvert.SerializeObject(mSetting);
            return WriteStringToFile(path, newStr);
        }

        private bool WriteStringToFile(string path,string text)
        {
            string fullpath = "";
            try
            {
                // The full path is kept only for the error message; the directory is created first
                // because FileMode.Create fails when the parent is missing.
                fullpath = Path.GetFullPath(path);
                string parentDir = Path.GetDirectoryName(fullpath);
                if (!Directory.Exists(parentDir))
                {
                    Directory.CreateDirectory(parentDir);
                }

                // FileMode.Create truncates an existing file; WriteLine leaves a trailing newline
                // after the JSON.
                FileStream fileSteam = new FileStream(path, FileMode.Create);
                StreamWriter streamWriter = new StreamWriter(fileSteam);
                streamWriter.WriteLine(text);
                streamWriter.Close();
                fileSteam.Close();
                return true;
            }
            catch (Exception e)
            {
                // Failures are logged and reported as false; fullpath is still empty if resolving
                // the path threw.
                Debug.LogError(string.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]",
                    path, fullpath, e.ToString()));
                return false;            }
        }

        private string LoadConfig(string filePath)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.Android)
            {
                string url = filePath;
                if (!url.Contains("file://"))
                {
                    url = "file://" + url;
                }

                var www = new WWW(url);
                float timeOut = 5f;
                float sumTime = Time.realtimeSinceStartup;
                // Blocks the calling thread polling isDone; after 5 seconds of real time it
                // returns an empty string, which Init treats as no file.
                while (!www.isDone)
                {
                    if (Time.realtimeSinceStartup - sumTime > timeOut)
                    {
                        return "";
                    }
                }

                return www.text;
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor
                     || Application.platform == RuntimePlatform.WindowsPlayer
                     || Application.platform == RuntimePlatform.OSXPlayer
                     || Application.platform == RuntimePlatform.OSXEditor
                     || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                // Desktop players and the Windows and macOS editors read the file directly; a
                // missing file, or any platform not listed, gives an empty string.
                if (File.Exists(filePath))
                {
                    return File.ReadAllText(filePath);
                }
            }

            return string.Empty;
        }

        public List<Type> GetFilterList()
        {
            List<Type> filters = new List<Type>();

            // Names that don't resolve are dropped: Type.GetType returns null for an unknown name
            // and, without an assembly-qualified name, searches only the calling assembly and the
            // core library; only thrown exceptions are logged.
            foreach (var filter in FilterTypeList)
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    try
                    {
                        Type type = Type.GetType(filter);
                        if (type != null)
                        {
                            filters.Add(type);
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogError("没有找到对应的过滤类：" + filter);
                    }
                }
            }

            return filters;
        }

        public List<Assembly> GetAssemblyList()
        {
            // Whitelist mode keeps loaded assemblies whose simple name is whitelisted and not
            // blacklisted; if that subtraction leaves nothing, no assemblies are returned rather
            // than all of them.
            if (WhiteListMode)
            {
                List<Assembly> lstAssembly = new List<Assembly>();
                List<string> lstValid = GetValidAssemblyList();
                if (lstValid == null || lstValid.Count == 0)
                {
                    return lstAssembly;
                }

                // Only assemblies already loaded into the domain are considered; a whitelisted
                // name that isn't loaded is simply absent.
                Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var assembly in allAssemblies)
                {
                    string name = GetAssemblyName(assembly);
                    if (lstValid.Contains(name))
                    {
                        lstAssembly.Add(assembly);
                    }
                }

                return lstAssembly;
            }
            else
            {
                // Outside whitelist mode the blacklist is not applied and every loaded assembly is
                // returned.
                return new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            }
        }

        private List<string> GetValidAssemblyList()
        {
            List<string> validList = new List<string>();
            if (AssemblyWhiteList == null)
            {
                return validList;
            }

            // List.Remove drops only the first match, so whitelist [A, B, A] with blacklist [A]
            // gives [B, A].
            validList.AddRange(AssemblyWhiteList);
            foreach (var black in AssemblyBlackList)
            {
                if (validList.Contains(black))
                {
                    validList.Remove(black);
                }
            }

            return validList;
        }

        private string GetAssemblyName(Assembly assemblyType)
        {
            string fullName = assemblyType.FullName;
            if (string.IsNullOrEmpty(fullName))
            {
                return null;
            }

            // The simple name is the text before the first comma of FullName, so "MyPlugins,
            // Version=..., Culture=neutral, PublicKeyToken=null" gives "MyPlugins"; no comma or a
            // leading comma gives null, which matches no whitelist entry.
            int lastIndex = fullName.IndexOf(',');
            if (lastIndex > 0 && lastIndex < fullName.Length)
            {
                return fullName.Substring(0, lastIndex);
            }

            return null;
        }
    }
}
