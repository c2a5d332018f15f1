/*
 * Keeps theme configurations keyed by id and tells listeners which transition types suit the
 * current scene. Init loads version-1 configs from the Theme folder under the given path and
 * subscribes to scene changes. It then asks the server for configs newer than the latest local
 * UpdateTime, paging through the results and saving each accepted one back to disk. Each scene
 * change, and each successful download, picks the themes matching the scene's category and types
 * and raises OnThemeTransitionChanged with their distinct transition types. Release detaches the
 * scene handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ND3DPPTCommon;
using Newtonsoft.Json.Linq;

namespace SylaTec
{
    public class ThemeManager
    {
        private static ThemeManager _instance;
        /// <summary>
        /// Lazily created with double-checked locking on Locker.
        /// </summary>
        public static ThemeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ThemeManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 主题路径
        /// </summary>
        public string ThemePath { get; private set; }

        /// <summary>
        /// 主题转场方式改变事件
        /// </summary>
        public event Action<List<string>> OnThemeTransitionChanged
        {
            add
            {
                _onThemeTransitionChanged.Add(value);
            }
            remove
            {
                _onThemeTransitionChanged.Remove(value);
            }
        }
        /// <summary>
        /// Handlers are kept in a WeakAction rather than a plain delegate field; add and remove
        /// forward straight to it.
        /// </summary>
        private readonly WeakAction<List<string>> _onThemeTransitionChanged = new WeakAction<List<string>>();

        /// <summary>
        /// 主题类型
        /// </summary>
        private readonly Dictionary<string, ThemeConfig> _themeDict = new Dictionary<string, ThemeConfig>();

        private ThemeManager()
        {

        }
        /// <summary>
        /// ThemePath is set here first, because downloaded configs are saved under it.
        /// </summary>
        public void Init(string path)
        {
            ThemePath = Path.Combine(path, "Theme");
            LoadConfig(ThemePath);
            SceneDataManager.Instance.OnCurrentSceneChanged += Instance_OnCurrentSceneChanged;
            long timestamp = 0;
            //timestamp增量到服务器获取增量配置
            if (_themeDict.Count > 0)
            {
                // Only configs newer than the newest local one are requested: local UpdateTimes of
                // 100 and 250 give a timestamp of 251. With no local configs, timestamp stays 0.
                long max = _themeDict.Values.Max(item => item.UpdateTime);
                timestamp = max + 1;
            }
            RequestThemeConfig(timestamp, OnThemeConfigRequested);
        }

        public void Release()
        {
            SceneDataManager.Instance.OnCurrentSceneChanged -= Instance_OnCurrentSceneChanged;
        }
        //加载
        private void LoadConfig(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var dir = new DirectoryInfo(path);
                if (dir.Exists)
                {
                    var files = dir.GetFiles();
                    foreach (var file in files)
                    {
                        // Unity .meta companion files are skipped; a file that fails to parse or
                        // has a Version other than 1 is ignored, and a later file with the same Id
                        // replaces an earlier one.
                        if (!file.Name.EndsWith(".meta"))
                        {
                            ThemeConfig config = new ThemeConfig();
                            if (config.ParseFile(file.FullName) && config.Version == 1)
                            {
                                _themeDict[config.Id] = config;
                            }
                        }
                    }
                }
            }
            else
            {
                LogHelper.LogError($"{this.GetType()} path error ");
            }
        }
        //请求
        private void RequestThemeConfig(long timestamp, Action<bool> callback, int offset = 0)
        {
            // Asks for a page of up to 100 items starting at offset.
            ServerManager.Instance.GetLatestTheme(timestamp, 1, offset, 100, new Action<bool, string>((success, msg) =>
            {
                if (success)
                {
                    var json = JObject.Parse(msg);
                    var count = json["count"]?.ToObject<int>() ?? 0;
                    var items = json["items"]?.ToObject<List<JObject>>();
                    if (items != null)
                    {
                        items.ForEach(new Action<JObject>(jobject =>
                        {
                            ServerConfigData data = new ServerConfigData(jobject);
                            ThemeConfig config;
                            // An existing config is updated in place through ParseData; a new one
                            // is stored only if parsing succeeds.
                            if (_themeDict.ContainsKey(data.Id))
                            {
                                config = _themeDict[data.Id];
                            }
                            else
                            {
                                config = new ThemeConfig();
                            }

                            if (config.ParseData(data))
                            {
                                _themeDict[data.Id] = config;
                                // Accepted configs are written to ThemePath under their FileName,
                                // so the next Init loads them locally.
                                config.SaveConfig(Path.Combine(ThemePath, config.FileName));
                            }
                        }));
                        // Paging continues while the server reports more items than have been
                        // fetched: a count of 230 gives pages at offsets 0, 100 and 200, then an
                        // offset of 230 ends it and the callback gets true. An empty page also
                        // ends paging.
                        offset += items.Count;
                        if (items.Count > 0 && count > offset)
                        {
                            //存在下一批数据
                            RequestThemeConfig(timestamp, callback, offset);
                        }
                        else
                        {
                            callback?.Invoke(true);
                        }
                    }
                }
                else
                {
                    // A failed page reports false, even if earlier pages were already stored.
                    callback?.Invoke(false);
                }
            }));
        }

        //场景类型改变，转场效果跟着变化
        private void Instance_OnCurrentSceneChanged(SceneData sceneData)
        {
            if (sceneData != null)
            {
                // ThemeTypes take precedence; the scene's Tags are used only when it has none.
                var types = sceneData.ThemeTypes;
                if (types == null || types.Count == 0)
                {
                    types = sceneData.Tags;
                }
                var themeInfo = GetThemesBySceneProperty(sceneData.Category, types);
                // Transition types are merged without duplicates, in the order the themes list
                // them.
                var transitionTypes = new List<string>();
                themeInfo?.ForEach(new Action<ThemeConfig>(info => {
                    info.TransitionTypes?.ForEach(new Action<string>(type => {
                        if (!transitionTypes.Contains(type))
                        {
                            transitionTypes.Add(type);
                        }
                    }));
                }));
                // A listener that throws is logged, so the exception does not escape the
                // scene-change handler.
                try
                {
                    _onThemeTransitionChanged.Invoke(transitionTypes);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
        }

        /// <summary>
        /// 根据场景类型获取转场
        /// </summary>
        /// <param name="category">场景一级类型</param>
        /// <param name="types">场景类型</param>
        /// <returns></returns>
        public List<ThemeConfig> GetThemesBySceneProperty(string category, List<string> types)
        {
            // Three tiers, and the first non-empty one wins: configs whose Category equals
            // category and whose SceneType is in types; else configs for that category with no
            // SceneType; else configs with neither. For category "x" and types ["y"], with configs
            // (x,y), (x,none) and (none,none), only (x,y) is returned; without (x,y), (x,none) is
            // returned.
            var results = new List<ThemeConfig>();
            var typeConfigs = new List<ThemeConfig>();
            var defaultConfigs = new List<ThemeConfig>();
            // With null or empty types the first tier stays empty, and selection falls back to the
            // category tier.
            var withType = types != null && types.Count > 0;
            foreach (var themeConfig in _themeDict.Values)
            {
                if (withType && types.Contains(themeConfig.SceneType) && themeConfig.Category == category)//params&&category
                {
                    results.Add(themeConfig);
                }

                if (themeConfig.Category == category && string.IsNullOrEmpty(themeConfig.SceneType))//params
                {
                    typeConfigs.Add(themeConfig);
                }

                if (string.IsNullOrEmpty(themeConfig.Category) && string.IsNullOrEmpty(themeConfig.SceneType))//all
                {
                    defaultConfigs.Add(themeConfig);
                }
            }
            if (results.Count == 0)
            {
                results = typeConfigs;
            }
            if (results.Count == 0)
            {
                results = defaultConfigs;
            }
            return results;
        }

        /// <summary>
        /// 获取所有主题场景类型
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllSceneType()
        {
            // Collects the distinct non-empty SceneTypes across all configs.
            var results = new List<string>();
            foreach (var themeConfig in _themeDict.Values)
            {
                if (!string.IsNullOrEmpty(themeConfig.SceneType) && !results.Contains(themeConfig.SceneType))
                {
                    results.Add(themeConfig.SceneType);
                }
            }
            return results;
        }
        private static readonly object Locker = new object();

        /// <summary>
        /// After a successful download, re-evaluates the current scene so listeners get transitions
        /// from the new configs.
        /// </summary>
        private void OnThemeConfigRequested(bool b)
        {
            if (b)
            {
                LogHelper.Log("主题配置请求成功");
                Instance_OnCurrentSceneChanged(SceneDataManager.Instance.CurrentScene);
            }
            else
            {
                LogHelper.LogError("主题配置请求失败");
            }
        }
    }
}
