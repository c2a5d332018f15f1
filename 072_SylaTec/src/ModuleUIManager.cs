/*
 * Decides whether a UI item should be shown by checking its tags against a list of switched-off
 * tags, both read from JSON files under StreamingAssets/Config. The Instance getter builds the
 * single manager lazily, and its constructor runs Init and then UpdateConfig, so the files are
 * read on first access. UpdateConfig can be called again later to reload them. IsItemActive only
 * reads the two collections that UpdateConfig fills, and treats anything it cannot look up as
 * active.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SylaTec
{
    /// <summary>
    /// 打开、关闭UI模块的管理类
    /// </summary>
    public class ModuleUIManager
    {
        /// <summary>
        /// Guards creation of the instance; the second null check inside the lock stops two threads
        /// that both passed the first check from building two managers.
        /// </summary>
        private static object locker = new object();
        private static ModuleUIManager instance = null;
        /// <summary>
        /// Tags that switch items off, from ModuleUIActive.json; stays null until that file parses.
        /// </summary>
        private List<string> _deactiveModule;
        /// <summary>
        /// Module key to its tags, from ModuleUI.json; stays null until that file parses.
        /// </summary>
        private Dictionary<string, ModuleUIInfo> _moduleUIInfos;

        private const string UIJsonPath = "Config/ModuleUI.json";
        private const string ActiveJsonPath = "Config/ModuleUIActive.json";

        public static ModuleUIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ModuleUIManager();
                        }
                    }
                }
                return instance;
            }
        }

        private ModuleUIManager()
        {
            Init();
        }

        public void Init()
        {
            UpdateConfig();
        }

        /// <summary>
        /// Returns false only when the key is known and one of its non-empty tags is in the off
        /// list; tags {"a", "", "b"} with off list {"b"} skip the empty entry and return false at
        /// "b". An unknown key, a null entry or unloaded config gives true.
        /// </summary>
        public bool IsItemActive(string key)
        {
            if (_moduleUIInfos != null && _deactiveModule != null
                && _moduleUIInfos.ContainsKey(key)
                && _moduleUIInfos[key] != null
                )
            {
                string[] tags = _moduleUIInfos[key].Tags;
                for (var i = 0; i < tags.Length; ++i)
                {
                    if (string.IsNullOrEmpty(tags[i]))
                    {
                        continue;
                    }
                    if (_deactiveModule.Contains(tags[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Both files must exist or neither is read; an empty file or a logged parse error leaves
        /// that field at its previous value.
        /// </summary>
        public void UpdateConfig()
        {
            string moduleUIJsonPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, UIJsonPath);
            string moduleActiveJsonPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, ActiveJsonPath);
            //独立模块
            if (File.Exists(moduleUIJsonPath) && File.Exists(moduleActiveJsonPath))
            {
                string moduleUIStr = File.ReadAllText(moduleUIJsonPath);
                if (!string.IsNullOrEmpty(moduleUIStr))
                {
                    try
                    {
                        _moduleUIInfos = JsonConvert.DeserializeObject<Dictionary<string, ModuleUIInfo>>(moduleUIStr);
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }
                }
                string moduleActivesStr = File.ReadAllText(moduleActiveJsonPath);
                if (!string.IsNullOrEmpty(moduleActivesStr))
                {
                    try
                    {
                        _deactiveModule = JsonConvert.DeserializeObject<List<string>>(moduleActivesStr);
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }
                }
            }
        }
    }

    public class ModuleUIInfo
    {
        public string[] Tags;
    }
}
