/*
 * Manages the timeline transition configuration of the current scene and the asset bundle it
 * needs. LoadConfig reads the scene's config guid and either parses a cached copy when offline or
 * fetches it through ServerManager; that callback merges, saves and then starts
 * DownloadTemplateAB. That method searches private resources for the bundle and downloads it only
 * when the server copy is newer or the local file is missing, saving update times to
 * UpdateTime.json once the bundle arrives. OnStateTransitionChanged loads the bundle when
 * transition data exists, and the Get methods answer from timelineConfig, the state every step
 * shares.
 */
using HTTPModule;
using PriviZo.NetMonitor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SylaTec
{
    public class SceneTransitionCustomizedDataManager
    {
        private static SceneTransitionCustomizedDataManager instance;
        /// <summary>
        /// 自定义过渡标志
        /// </summary>
        public static SceneTransitionCustomizedDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (Locker)
                    {
                        if (instance == null)
                        {
                            instance = new SceneTransitionCustomizedDataManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Resolves to
        /// AppData\&lt;product&gt;[Editor]\Transition\CustomTransitionConfig\TimelineTransition;
        /// the null branch adds nothing outside the editor, so product Foo gives Foo\... in a build
        /// and FooEditor\... in the editor.
        /// </summary>
        private readonly string TimelineTransitionConfigPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Application.productName + (Application.isEditor? "Editor":null)+"\\Transition\\CustomTransitionConfig\\TimelineTransition");

        private readonly string TimelineTransitionABStorePath= Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Application.productName + (Application.isEditor ? "Editor" : null) + "\\Transition\\TransitionEffect");

        private TimelineTransitionConfig timelineConfig = new TimelineTransitionConfig();


        /// <summary>
        /// Each read copies timelineConfig.ABGuid into abGuid, so that field holds the guid from
        /// the most recent read.
        /// </summary>
        public string AbGuid
        {
            get { return abGuid=timelineConfig.ABGuid; }
        }

        /// <summary>
        /// Guid g1 gives &lt;store&gt;\g1.assetbundle; this is the file OnStateTransitionChanged
        /// loads.
        /// </summary>
        public string TimelineTransitionABPath
        {
            get { return Path.Combine(TimelineTransitionABStorePath, AbGuid + ".assetbundle"); }
        }
        /// <summary>
        /// Set by OnStateTransitionChanged and stays null until transition data has caused a load.
        /// </summary>
        public AssetBundle TimelineAssetBundle;

        /// <summary>
        /// Downloads in flight, keyed by resource identifier; an entry is removed only when its
        /// request finishes, and while it is present DownloadTemplateAB will not start that
        /// resource again.
        /// </summary>
        private readonly Dictionary<string, DownloadArgs> _privateResourceDownloadingDict = new Dictionary<string, DownloadArgs>();

        private string abGuid = string.Empty;

        private List<SceneTransitionCustomizedData> sceneTransitionCustomizedDatas = new List<SceneTransitionCustomizedData>();
        /// <summary>
        /// Maps bundle guid to last-update text, loaded from and saved to dicPRUTJsonPath; it is
        /// compared with the server's lastUpdate to decide whether to download again.
        /// </summary>
        private Dictionary<string, string> DicPrivateResourceUpdateTime = new Dictionary<string,string> ();
        private readonly string dicPRUTJsonPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            Application.productName + (Application.isEditor ? "Editor" : null)+ "\\Transition\\TransitionEffect"),"UpdateTime.json");

        private SceneTransitionCustomizedDataManager()
        { 
        }

        /// <summary>
        /// Subscribes to scene load and state transition events and makes sure both storage folders
        /// exist; Release removes exactly these two handlers.
        /// </summary>
        public void Init()
        {
            PPTSceneController.Instance.OnSceneLoadStart += OnSceneLoadStart;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;

            if (!Directory.Exists(TimelineTransitionConfigPath))
            {
                Directory.CreateDirectory(TimelineTransitionConfigPath);
            }

            if (!Directory.Exists(TimelineTransitionABStorePath))
            {
                Directory.CreateDirectory(TimelineTransitionABStorePath);
            }
        }

        /// <summary>
        /// Loads the bundle at TimelineTransitionABPath on each state transition change, but only
        /// when the current config has at least one page of transition data; any exception is
        /// logged.
        /// </summary>
        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            try
            {
                if (timelineConfig != null)
                {
                    List<SceneTransitionCustomizedData> data = timelineConfig.SceneTransitionCustomizedDatas;
                    if (data != null && data.Count > 0)
                    {
                        TimelineAssetBundle = AssetBundleLoader.Instance.LoadAssetBundle(TimelineTransitionABPath);
                    }
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError($"# CS:SceneTransitionCustomizedDataManager | Func:OnStateTransitionChanged | Info: {ex}#");
            }
        }
        public void Release()
        {
            PPTSceneController.Instance.OnSceneLoadStart -= OnSceneLoadStart;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
        }
        
        private void OnSceneLoadStart(string id)
        {
          
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public void LoadConfig()
        {
            // Starts from an empty config, so a scene with no guid, or an offline machine with no
            // cached file, ends up with no transitions. Online, timelineConfig is filled only when
            // GetTransitionConfig invokes its callback.
            timelineConfig = new TimelineTransitionConfig();
            string guid = SceneDataManager.Instance.CurrentScene?.TimelineTransitionConfig;
            if (!string.IsNullOrEmpty(guid))
            {
                if (!NetMonitorSingleton.Instance.HasNetwork)
                {
                    string configPath = Path.Combine(TimelineTransitionConfigPath, guid);
                    if (File.Exists(configPath))
                    {
                        timelineConfig.ParseFile(configPath);
                    }
                }
                else
                {
                    DownloadConfig(guid);
                }
            }
        }

        /// <summary>
        /// 卸载配置文件
        /// </summary>
        public void UnloadConfig()
        {
            // Replaces rather than clears the config, so lists handed out earlier by
            // GetCustomizedTransition keep their old contents.
            timelineConfig = new TimelineTransitionConfig();
        }

        /// <summary>
        /// On success the cached file, if any, is parsed first and the server message on top of it;
        /// only a successful ParseJson writes the result back to the cache. The bundle download
        /// starts with the config's guid even if the message did not parse, and a failed request
        /// changes nothing.
        /// </summary>
        public void DownloadConfig(string timelineConfigGuid)
        {
            string configPath = Path.Combine(TimelineTransitionConfigPath, timelineConfigGuid);
            if (!string.IsNullOrEmpty(configPath))
            {
                ServerManager.Instance.GetTransitionConfig(timelineConfigGuid, (success, msg) =>
                {
                    if (success)
                    {
                        if (File.Exists(configPath))
                        {
                            timelineConfig?.ParseFile(configPath);
                        }

                        if (timelineConfig != null && timelineConfig.ParseJson(msg))
                        {
                            timelineConfig?.SaveConfig(configPath);
                        }
                        DownloadTemplateAB(AbGuid);
                    }
                });
            }
        }

        /// <summary>
        /// Reloads the saved update times, then searches the private resource store for the bundle
        /// by its guid and decides for each result whether to download it.
        /// </summary>
        private void DownloadTemplateAB(string ABGuid)
        {
            string dir = TimelineTransitionABStorePath;
            string fullPath = Path.Combine(dir, ABGuid + ".assetbundle");
            if (File.Exists(dicPRUTJsonPath))
            {
                string t = File.ReadAllText(dicPRUTJsonPath);
                if (!string.IsNullOrEmpty(t))
                {
                    DicPrivateResourceUpdateTime = JsonConvert.DeserializeObject<Dictionary<string, string>>(t);
                }
            }

            PrivateResourcesManager.Instance.SearchResources(new PrivateResourcesManager.SearchArgs
            {
                category = "3D半成品",
                moreFilter = new PrivateResourcesManager.Filter { Identifiers = new List<string> { ABGuid } },
                callback = (searchArgs, result) =>
                {
                    if (!searchArgs.success) return;
                    result.items.ForEach(data =>
                    {
                        try
                        {
                            // A resource already downloading is skipped, so repeated calls do not
                            // start duplicate downloads.
                            if (_privateResourceDownloadingDict.ContainsKey(data.identifier)) return;

                            // b decides the download: with no stored time for this guid the server
                            // time is stored and the bundle downloaded; a stored time earlier than
                            // the server's is updated and the bundle downloaded; otherwise it
                            // downloads only if the bundle file is missing. A lastUpdate that
                            // DateTime.Parse cannot read throws and is logged for that item.
                            bool b = true;
                            string a;
                            DateTime d = DateTime.Parse(data.lifeCycle.lastUpdate);

                            if (DicPrivateResourceUpdateTime.TryGetValue(ABGuid, out a))
                            {
                                if (DateTime.Parse(a) < d)
                                {
                                    DicPrivateResourceUpdateTime[ABGuid] = data.lifeCycle.lastUpdate;
                                }
                                else
                                { b = !File.Exists(fullPath); }
                            }
                            else
                            {
                                DicPrivateResourceUpdateTime.Add(ABGuid, data.lifeCycle.lastUpdate);
                            }

                            if (b)
                            {
                                // The pc build is preferred and the source file used when no pc
                                // entry exists; items with neither are skipped.
                                var args = GetDownloadArgs(dir, data, data.identifier, "pc") ??
                                      GetDownloadArgs(dir, data, data.identifier, "source");
                                if (args != null)
                                {
                                    // The ab tag lets OnDownloadCompleteEvent recognise bundle
                                    // downloads.
                                    args.custom = "ab";
                                    _privateResourceDownloadingDict[data.identifier] = args;
                                    CreateDownload(args);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($" #CS:SceneTransitionCustomizedDataManager Func:DownloadTemplateAB Info: {ex} #" );
                        }  
                    });

                }
            });
        }

        /// <summary>
        /// Returns null when the folder is empty or the resource has no tech info for the platform.
        /// Otherwise the file name is customName, or the title, plus the URL's extension, so
        /// identifier g1 with a url ending in .assetbundle saves to &lt;dir&gt;\g1.assetbundle.
        /// </summary>
        private DownloadArgs GetDownloadArgs(string fullpath, ResourceData data, string customName = null, string platform = "pc")
        {
            if (string.IsNullOrEmpty(fullpath)
                || data?.techInfo == null
                || !data.techInfo.ContainsKey(platform)) return null;

            var url = PrivateResourcesManager.Instance.GetResourceUrl(data, platform);
            var extension = System.IO.Path.GetExtension(url);
            var name = (string.IsNullOrEmpty(customName) ? data.title : customName) + extension;
            var path = Path.Combine(fullpath, name);

            return new DownloadArgs
            {
                identifier = data.identifier,
                url = url,
                savePath = path
            };
        }

        /// <summary>
        /// Skips arguments already at full progress; removing the handler before adding it keeps
        /// exactly one completion handler on args however often this runs.
        /// </summary>
        private void CreateDownload(DownloadArgs args)
        {
            if (args != null && args.progress < 1)
            {
                args.OnDownloadCompleted -= OnDownloadCompleteEvent;
                args.OnDownloadCompleted += OnDownloadCompleteEvent;
                PrivateResourcesManager.Instance.CreateDownload(args, false);
            }
        }

        /// <summary>
        /// Once the request is finished the identifier is freed for later downloads, and for the
        /// current bundle the in-memory update times are written to UpdateTime.json, so a newer
        /// time reaches disk only after its bundle has arrived.
        /// </summary>
        private void OnDownloadCompleteEvent(DownloadArgs args)
        {
            try
            {
                if (args?.DownloadRequest == null) return;

                if (args.DownloadRequest.IsFinished())
                {
                    _privateResourceDownloadingDict.Remove(args.identifier);
                    if ("ab".Equals(args.custom))
                    {
                        ///ab包下载完成
                        if (args.identifier==AbGuid)
                        {
                            string contents = JsonConvert.SerializeObject(DicPrivateResourceUpdateTime);
                            StreamWriter sw = new StreamWriter(dicPRUTJsonPath);
                            sw.Write(contents);
                            sw.Flush();
                            sw.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
       

        /// <summary>
        /// 获取当前转场配置中包含的转场数量
        /// </summary>
        public int GetCustomizedTransitionCount()
        {
            // Counts pages that have transition data, not individual transitions.
            int count = 0;
            if (timelineConfig != null)
            {
                count = timelineConfig.SceneTransitionCustomizedDatas.Count;
            }
            return count;
        }
        /// <summary>
        /// 获取指定Index的自定义转场
        /// </summary>
        public List<SceneCustomizedTransition> GetCustomizedTransition(int index)
        {
            // Returns the live Transitions list of the page whose Index matches, so caller edits
            // change the config; returns null when none matches, and when several entries share an
            // index the last one wins.
            List<SceneCustomizedTransition> configs = null;
            if (timelineConfig != null && timelineConfig.SceneTransitionCustomizedDatas != null && timelineConfig.SceneTransitionCustomizedDatas.Count>0)
            {
                for (int i = 0; i < timelineConfig.SceneTransitionCustomizedDatas.Count; i++)
                {
                    if (timelineConfig.SceneTransitionCustomizedDatas[i].Index == index)
                    {
                        configs = timelineConfig.SceneTransitionCustomizedDatas[i].Transitions;
                    }
                }
            }
            return configs;
        }

        private static readonly object Locker = new object();
    }
}
