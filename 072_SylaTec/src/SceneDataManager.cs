/*
 * Keeps the catalog of scenes in a dictionary keyed by scene id and drives loading them. Entries
 * come from two paths: the PPTSceneController's OnLoadSceneInfo event for scenes on disk, and
 * RequestServer, which pages scene configs from ServerManager and merges newer ones. LoadScene
 * decides between loading a bundle already on disk and fetching it through SceneResourceManager
 * first. The controller's start and completion events then set CurrentScene, show the cover as a
 * background, and start part scenes. Init must run before RequestServer, since it creates the tag
 * config and subscribes the handlers that Release later removes.
 */
using PriviZo.NetMonitor;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using ND3DPPTCommon;
using GalroRo;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarreLor;
using UnityEngine.UI;

namespace SylaTec
{
    /// <summary>
    /// 场景数据管理
    /// </summary>
    public class SceneDataManager
    {
        /// <summary>
        /// Lazily created with double-checked locking, so concurrent first calls still produce one
        /// instance.
        /// </summary>
        public static SceneDataManager Instance
        {
            get
            {
                if(_instance == null)
                {
					lock(Locker) {
						if(_instance == null)
						{
							_instance = new SceneDataManager();
						}
					}
                }
                return _instance;
            }
        }

        private static readonly object Locker = new object();
        private static SceneDataManager _instance;

        /// <summary>
        /// Each public event below only adds and removes handlers on its WeakAction field. The
        /// manager raises the events through those fields.
        /// </summary>
        private readonly WeakAction _onLoadOnlineSceneCompeleted = new WeakAction();
        /// <summary>
        /// 请求在线场景数据完成触发
        /// </summary>
        public event Action OnLoadOnlineSceneCompeleted
        {
            add { _onLoadOnlineSceneCompeleted.Add(value); }
            remove { _onLoadOnlineSceneCompeleted.Remove(value); }
        }

        private readonly WeakAction<SceneData> _onSceneAssetSizeSearchCompleted = new WeakAction<SceneData>();
        /// <summary>
        /// 请求场景数据的ab包大小完成后触发
        /// </summary>
        public event Action<SceneData> OnSceneAssetSizeSearchCompleted
        {
            add
            {
                _onSceneAssetSizeSearchCompleted.Add(value);
            }
            remove
            {
                _onSceneAssetSizeSearchCompleted.Remove(value);
            }
        }

        private readonly WeakAction<string, float> _onSceneAbDownloadProgress = new WeakAction<string, float>();
        /// <summary>
        /// 场景数据时，触发进度
        /// </summary>
        public event Action<string, float> OnSceneAbDownloadProgress
        {
            add
            {
                _onSceneAbDownloadProgress.Add(value);
            }

            remove
            {
                _onSceneAbDownloadProgress.Remove(value);
            }
        }

        private readonly WeakAction<string, bool> _onSceneAbDownloadCompeleted = new WeakAction<string, bool>();
        /// <summary>
        /// 场景数据加载完成后
        /// </summary>
        public event Action<string, bool> OnSceneAbDownloadCompeleted
        {
            add { _onSceneAbDownloadCompeleted.Add(value); }
            remove { _onSceneAbDownloadCompeleted.Remove(value); }
        }

        private readonly WeakAction<string, string> _onScenePostProgressing = new WeakAction<string, string>();
        /// <summary>
        /// 场景接入后处理
        /// </summary>
        public event Action<string, string> OnScenePostProgressing
        {
            add { _onScenePostProgressing.Add(value); }
            remove { _onScenePostProgressing.Remove(value); }
        }

        private readonly WeakAction<SceneData> _onCurrentSceneChanged = new WeakAction<SceneData>();
        /// <summary>
        /// 当前场景改变时触发
        /// </summary>
        public event Action<SceneData> OnCurrentSceneChanged
        {
            add { _onCurrentSceneChanged.Add(value); }
            remove { _onCurrentSceneChanged.Remove(value); }
        }

        /// <summary>
        /// Keyed by the server scene id. RequestSceneData also looks for an entry keyed by a Guid
        /// and moves it under the server id when one arrives.
        /// </summary>
        private readonly Dictionary<string, SceneData> _sceneDataDict = new Dictionary<string, SceneData>();

        /// <summary>
        /// Filled by UpdateLoaclSceneAssetBundle with local scenes whose bundle needs an update,
        /// and emptied only by Release.
        /// </summary>
        public List<SceneData> LocalUpdateSceneDatas { get; } = new List<SceneData>();

        /// <summary>
        /// 当前场景
        /// </summary>
        public SceneData CurrentScene
        {
            get { return _currentData; }
            // The Default flag follows the current scene: it is cleared on the old one and set on
            // the new one. The change event fires on every assignment, including null or an
            // unchanged value.
            private set
            {
                if (_currentData != null)
                {
                    _currentData.Default = false;
                }

                _currentData = value;
                if (_currentData != null)
                {
                    _currentData.Default = true;
                }

                _onCurrentSceneChanged.Invoke(_currentData);
            }
        }

        /// <summary>
        /// 正在加载中的场景
        /// </summary>
        public SceneData LoadingScene { get; private set; }

        /// <summary>
        /// 场景资源数据
        /// </summary>
        public List<SceneData> DataList
        {
            // Returns a new list on each call, in dictionary order, so changing the returned list
            // does not change the catalog.
            get { return _sceneDataDict.Values.ToList(); }
        }

        /// <summary>
        /// 获取场景是否是3D场景
        /// </summary>
        public bool DefaultSceneIs3D => CurrentScene?.Is3DScene ?? false;

        /// <summary>
        /// Starts true so that ShowRequestOnlineSceneStatus shows nothing before a request has
        /// failed.
        /// </summary>
        private bool _requestOnlineSceneDataSuccess = true;

        /// <summary>
        /// Set while WaitForDownloadPartScene is subscribed to network changes, so a second failed
        /// part download does not subscribe it again.
        /// </summary>
        private bool _waitLoadPartScene;

        private SceneData _currentData;
        private string _tagsConfigPath;
        private SceneTagConfig _tagConfig;
        private bool _showRequestOnlineSceneFailToast;

        /// <summary>
        /// Holds actions queued by WaitForFirstSceneLoadCompleted, which the next scene load
        /// completion runs once.
        /// </summary>
        private readonly List<Action> _waitForFirstSceneLoadCompletedAction = new List<Action>();

        private SceneDataManager() { }

        /// <summary>
        /// 获取场景标签的字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<SceneTagConfig.TagInfo, List<SceneTagConfig.TagInfo>> GetTagDict(string language)
        {
            return _tagConfig?.GetStyleDict(language);
        }

        /// <summary>
        /// 获取分类列表
        /// </summary>
        /// <returns></returns>
        public List<SceneTagConfig.TagInfo> GetCategoryList(string language)
        {
            return _tagConfig?.GetCategoryList(language);
        }

        /// <summary>
        /// Reads the tag config from PPTSceneTags.json under the given path and subscribes to the
        /// controller and network events. RequestSceneTagConfig later uses the _tagConfig and
        /// _tagsConfigPath set here.
        /// </summary>
        public void Init(string path)
        {
            _tagsConfigPath = Path.Combine(path, "PPTSceneTags.json");
            if (_tagConfig == null)
            {
                _tagConfig = new SceneTagConfig();
            }
            _tagConfig.ParseFile(_tagsConfigPath);
            PPTSceneController.Instance.OnLoadSceneInfo += OnLoadSceneInfoEvent;
            PPTSceneController.Instance.OnSceneLoadStart += OnSceneLoadStartEvent;
            PPTSceneController.Instance.OnSceneLoadCompleted += OnSceneLoadCompletedEvent;
            PPTSceneController.Instance.OnSaveSceneInfoStart += OnSaveSceneInfoStartEvent;
            PPTSceneController.Instance.OnSaveSceneInfoComplete += OnSaveSceneInfoCompleteEvent;
            PPTSceneController.Instance.OnParseSceneInfo += OnParseSceneInfoEvent;
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChanged;
        }

        private void OnNetChanged(bool has)
        {
            // Passes network availability straight to ResFactory's update checking.
            ResFactory.Instance.IsCheckUpdate(has);
        }

        /// <summary>
        /// Unsubscribes what Init subscribed and clears the catalog, the current scene and pending
        /// actions. The current scene is cleared through the field, so no change event fires.
        /// </summary>
        public void Release()
        {
            PPTSceneController.Instance.OnLoadSceneInfo -= OnLoadSceneInfoEvent;
            PPTSceneController.Instance.OnSceneLoadStart -= OnSceneLoadStartEvent;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnSceneLoadCompletedEvent;
            PPTSceneController.Instance.OnSaveSceneInfoStart -= OnSaveSceneInfoStartEvent;
            PPTSceneController.Instance.OnSaveSceneInfoComplete -= OnSaveSceneInfoCompleteEvent;
			PPTSceneController.Instance.OnParseSceneInfo -= OnParseSceneInfoEvent;
            NetMonitorSingleton.Instance.OnNetChanged -= OnNetChanged;
            _currentData = null;
            _tagConfig = null;
            _requesting = false;
            _showRequestOnlineSceneFailToast = false;
            LocalUpdateSceneDatas.Clear();
            _sceneDataDict.Clear();
            _waitForFirstSceneLoadCompletedAction.Clear();
        }

        public SceneData GetSceneData(string id)
        {
            // Unknown ids give null. A null id throws from the dictionary lookup.
            return _sceneDataDict.ContainsKey(id) ? _sceneDataDict[id] : null;
        }

        public void SetSceneDataToLocal(SceneData sceneData)
        {
            // Only a non-local scene is touched: its config is saved to ScenesPath/Id, it is
            // marked Local, and the folder is registered with the controller. Later calls for the
            // same scene do nothing.
            string id = sceneData?.Id;
            if (string.IsNullOrEmpty(id)) return;
            if (!sceneData.Local)
            {
                string sceneRootPath = Path.Combine(PPTSceneController.Instance.ScenesPath, sceneData.Id);
                sceneData.SaveConfig(sceneRootPath);
                sceneData.Local = true;
                PPTSceneController.Instance.AddItemScene(sceneRootPath);
            }
        }

        private void DownloadSceneRes(SceneData sceneData)
        {
            string id = sceneData?.Id;
            if (string.IsNullOrEmpty(id)) return;
            // Gathers the cover, icons and preview as resource identifiers and queues each one for
            // background download into ResPath.
            List<string> resIds = new List<string>();
            if (!string.IsNullOrEmpty(sceneData.Cover))
            {
                resIds.Add(sceneData.Cover);
            }

            if (sceneData.Icons != null)
            {
                resIds.AddRange(sceneData.Icons);
            }

            if (!string.IsNullOrEmpty(sceneData.Preview))//预览图不加在icons列表中，因为会出现在ui中，存在阻塞等待的情况
            {
                resIds.Add(sceneData.Preview);
            }
            SceneResourceManager.Instance.DownloadOnlineResByBackground(sceneData.Preview);
            resIds.ForEach(icon =>
            {
                SceneResourceManager.Instance.DownloadOnlineResByBackground(icon);
            });
        }

        /// <summary>
        /// 通过guid 加载场景
        /// </summary>
        /// <param name="guid"></param>
        public void LoadSceneByGuid(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                // Searches the catalog linearly by Guid. With no match, LoadScene gets null and
                // does nothing.
                SceneData data = _sceneDataDict.Values.FirstOrDefault(item => item.Guid == guid);
                LoadScene(data);
            }
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="sceneData"></param>
        public bool LoadScene(SceneData sceneData)
        {
            // The result is false only when the scene is loaded offline and its bundle file is
            // missing. The online paths return true at once, because their outcome arrives later
            // through callbacks and events.
            bool success = true;
            string id = sceneData?.Id;
            if (!string.IsNullOrEmpty(id))
            {
                // LoadingScene is set first so that RequestSceneData and
                // WaitForFirstSceneLoadCompleted see the pending load.
                LoadingScene = sceneData;
                // An empty LoadType means a bundle scene that is handled here. Any other LoadType
                // is handed to the controller by id, with no download checks.
                if (string.IsNullOrEmpty(sceneData.LoadType))
                {
                    // Part-scene downloads of the scene being left are stopped before the new one
                    // starts.
                    StopPartScenes(CurrentScene);
                    //如果是默认的在线场景就需要判断是否更新了AssetBudle，如果已经更新了需要进行更新
                    if (NetMonitorSingleton.Instance.HasNetwork)
                    {
                        if (sceneData.Local)
                        {
                            // For a local scene, ResFactory reports whether the bundle needs
                            // updating: true downloads it again before loading, and false loads
                            // the existing file.
                            ResFactory.Instance.CheckResIsNeedUpdate(new BasicModel(sceneData.Guid, LODValue.LOD0, ResStyle.NONE, FileCategory.UNITY_PACKAGE), (isExist =>
                            {
                                if (isExist)
                                {
                                    DownloadAndLoadScene(sceneData);
                                }
                                else
                                {
                                    LoadLocalScene(sceneData);
                                }
                            }));
                        }
                        else
                        {
                            DownloadAndLoadScene(sceneData);
                        }                       
                    }
                    else
                    {
                        success = LoadLocalScene(sceneData);
                    }
                }
                else
                {
                    PPTSceneController.Instance.LoadSceneByDataId(id);
                }
                // A default scene shows its cover as the page background right away, before the
                // bundle finishes.
                if (sceneData.Default)
                {
                    SetSceneImageBg(sceneData);
                }
            }

            return success;
        }

        private void DownloadAndLoadScene(SceneData sceneData)
        {
            string id = sceneData?.Id;
            if (string.IsNullOrEmpty(id)) return;
            // The main scene passes order 0 to the queue; part scenes pass 10 and background
            // updates pass 100.
            SceneResourceManager.Instance.DownloadAssetBundle(sceneData.Guid, 0, (guid, success) =>
            {
                _onSceneAbDownloadCompeleted.Invoke(id, success);
                // LoadLocalScene runs whether or not the download succeeded. It checks for the
                // file, so a failed download still loads an older copy if one exists. Resources
                // are fetched only when loading has started.
                if (LoadLocalScene(sceneData))
                {
                    DownloadSceneRes(sceneData);
                }
            }, (guid, progerss) =>
            {
                _onSceneAbDownloadProgress.Invoke(id, progerss);
            });
        }

        private bool LoadLocalScene(SceneData sceneData)
        {
            bool isSuccess = true;
            string id = sceneData?.Id;
            if (!string.IsNullOrEmpty(id))
            {
                string path = ResFactory.Instance.GetFilePathByResourceId(sceneData.Guid, "", "", "");
                // The bundle file must exist on disk. Only then is the scene marked local and
                // handed to the controller.
                if (File.Exists(path))
                {
                    SetSceneDataToLocal(sceneData);
                    PPTSceneController.Instance.LoadSceneByDataId(id);
                }
                else
                {
                    // Without the file, a toast is shown and completion is reported as failed.
                    // That restores the default scene and runs any waiting actions.
                    CommandQueueManager.Instance.CreateShowToastWork(MultiLanguageDef.Scene_SceneDataManager_CantLoadOnlineScene);
                    OnSceneLoadCompletedEvent(id, false);
                    isSuccess = false;
                }
            }

            return isSuccess;
        }

        public void CancelLoadScene(SceneData sceneData)
        {
            // LoadingScene is cleared, then either the bundle download or the controller's scene
            // load is stopped, whichever is running. A null scene or Guid does nothing.
            string guid = sceneData?.Guid;
            if (!string.IsNullOrEmpty(guid))
            {
                LoadingScene = null;
                if (SceneResourceManager.Instance.IsAssetBundleDownloading(guid))
                {
                    SceneResourceManager.Instance.StopDownloadingAssetBundle(guid);
                }
                else if (PPTSceneController.Instance.IsSceneLoading)
                {
                    PPTSceneController.Instance.CancelLoadingScene();
                }
            }
        }

        private void SetSceneImageBg(SceneData sceneData)
        {
            if (!string.IsNullOrEmpty(sceneData?.Cover))
            {
                // The cover is looked up in ResPath first and then in the scene's own folder under
                // ScenesPath.
                string path = Path.Combine(SceneResourceManager.Instance.ResPath, sceneData.Cover);
                //如果为空就急需要使用本地图片
                if (!System.IO.File.Exists(path))
                {
                    path = Path.Combine(PPTSceneController.Instance.ScenesPath, Path.Combine(sceneData.Id, sceneData.Cover));
                }
                //背景图在pagechange 后设置一下
                if (FileManager.Instance.CurrentFile?.CurrentPage == null)
                {
                    // With no current page the image is set without a page; otherwise it is
                    // applied to the current page.
                    ImageBgComponent.ImageScene.Instance.SetPageBackdropImage(path);
                }
                else
                {
                    ImageBgComponent.ImageScene.Instance.SetPageBackdropImage(FileManager.Instance.CurrentFile?.CurrentPage, path);
                }
            }
        }

        /// <summary>
        /// 加载部件场景
        /// </summary>
        /// <param name="id"></param>
        public void LoadPartScenes(string id)
        {
            // Unknown ids are ignored, as is a scene without PartGuids.
            if (_sceneDataDict.ContainsKey(id))
            {
                SceneData sceneData = _sceneDataDict[id];
                sceneData?.PartGuids?.ForEach(guid =>
                {
                    // A part whose file exists is downloaded again only if ResFactory reports an
                    // update; otherwise it loads at once. A missing file always goes through
                    // download.
                    string path = ResFactory.Instance.GetFilePathByResourceId(guid, "", "", "");
                    if (File.Exists(path))
                    {
                        ResFactory.Instance.CheckResIsNeedUpdate(new BasicModel(guid, LODValue.LOD0, ResStyle.NONE, FileCategory.UNITY_PACKAGE), (isExist =>
                        {
                            if (isExist)
                            {
                                LoadPartScene(sceneData.Id, guid);
                            }
                            else
                            {
                                PPTSceneController.Instance.LoadPartScenes(sceneData.Id, guid);
                            }      
                        }));
                    }
                    else
                    {
                        LoadPartScene(sceneData.Id, guid);
                    }
                });
            }
        }

        private void LoadPartScene(string id, string guid)
        {
            // A failed download subscribes WaitForDownloadPartScene once, so that all parts are
            // retried when the network returns.
            SceneResourceManager.Instance.DownloadAssetBundle(guid, 10, (s, success) =>
            {
                if (success)
                {
                    PPTSceneController.Instance.LoadPartScenes(id, guid);
                }
                else
                {
                    if (!_waitLoadPartScene)
                    {
                        _waitLoadPartScene = true;
                        NetMonitorSingleton.Instance.OnNetChanged += WaitForDownloadPartScene;
                    }
                }
            });
        }

        private void WaitForDownloadPartScene(bool has)
        {
            if (has)
            {
                NetMonitorSingleton.Instance.OnNetChanged -= WaitForDownloadPartScene;
                _waitLoadPartScene = false;
                // The retry reloads the parts of CurrentScene, which may differ from the scene
                // whose download failed.
                LoadPartScenes(CurrentScene.Id);
            }
        }

        private void StopPartScenes(SceneData sceneData)
        {
            // The retry flag and handler are cleared first, so a returning network does not reload
            // parts of the scene being left.
            _waitLoadPartScene = false;
            NetMonitorSingleton.Instance.OnNetChanged -= WaitForDownloadPartScene;
            sceneData?.PartGuids?.ForEach(SceneResourceManager.Instance.StopDownloadingAssetBundle);
        }

        public void SearchAssetBundleInfo(SceneData sceneData, string platform)
        {
            if (!string.IsNullOrEmpty(sceneData?.Guid) && !string.IsNullOrEmpty(platform))
            {
                // Searches resources by the scene's Guid, and a failed search is ignored. Each
                // matching item that lists the platform sets AbSize and raises the size event.
                PrivateResourcesManager.Instance.SearchResources(new PrivateResourcesManager.SearchArgs
                {
                    moreFilter = new PrivateResourcesManager.Filter()
                    {
                        Identifiers = new List<string>() { sceneData.Guid }
                    },
                    callback = ((args, result) =>
                    {
                        if (!args.success) return;

                        result?.items?.ForEach(data =>
                        {
                            if (data.identifier == sceneData.Guid && data.techInfo.ContainsKey(platform))
                            {
                                sceneData.AbSize = data.techInfo[platform].size;
                                _onSceneAssetSizeSearchCompleted.Invoke(sceneData);
                            }
                        });
                    })
                });
            }
        }

        public void UpdateLoaclSceneAssetBundle()
        {
            // Checks every local scene that has a Guid. Each one needing an update starts a
            // background download with order 100 and is added to LocalUpdateSceneDatas.
            List<SceneData> localGuids = _sceneDataDict.Values.Where(data => data.Local && !string.IsNullOrEmpty(data.Guid)).ToList();
            int checkCount = 0;
            localGuids.ForEach((data =>
            {
                string guid = data.Guid;
                ResFactory.Instance.CheckResIsNeedUpdate(new BasicModel(guid, LODValue.LOD0, ResStyle.NONE, FileCategory.UNITY_PACKAGE), (isExist =>
                {
                    if(isExist)
                    {
                        SceneResourceManager.Instance.DownloadAssetBundle(guid, 100);
                        LocalUpdateSceneDatas.Add(data);
                    }
                    // Counts the returning callbacks, and shows the dialog once the last check has
                    // answered and at least one update was found. With no local scenes no callback
                    // runs, so no dialog appears.
                    checkCount++;
                    if(checkCount == localGuids.Count)
                    {
                        if(LocalUpdateSceneDatas.Count > 0)
                        {
                            CommandQueueManager.Instance.CreateShowDlgWork("DlgSceneUpdate");
                        }
                    }
                }));
            }));
        }


        public void AddSceneUsedTimes(string id)
        {
            // The id must be in the catalog, since the dictionary indexer throws for an unknown
            // key.
            ServerManager.Instance.AddSceneUsedTimes(_sceneDataDict[id].Id);
        }

        public void ShowRequestOnlineSceneStatus()
        {
            // Shows the failure toast at most once, until Release resets the flag.
            if (!_requestOnlineSceneDataSuccess)
            {
                if (!_showRequestOnlineSceneFailToast)
                {
                    CommandQueueManager.Instance.CreateShowToastWork(MultiLanguageDef
                        .Scene_SceneDataManager_RequestSceneError);
                    _showRequestOnlineSceneFailToast = true;
                }
            }
        }

        private bool _requesting;
        /// <summary>
        /// 请求服务器数据
        /// </summary>
        public void RequestServer()
        {
            // _requesting blocks a second request while one is in flight. It is cleared in the
            // completion callback.
            if (_requesting) return;
            _requesting = true;
            RequestSceneData(success =>
            {
                _requesting = false;
                _requestOnlineSceneDataSuccess = success;
                if (success)
                {
                    // After the scenes arrive, the usage counts are fetched. After a failure, the
                    // request is retried when the network comes back.
                    RequestSceneUsedTime();
                }
                else
                {
                    NetMonitorSingleton.Instance.OnNetChanged += WaitForReqeustServer;
                }
            });
            // The tag config request is sent alongside the scene data and does not depend on its
            // result.
            RequestSceneTagConfig();
        }

        private void WaitForReqeustServer(bool has)
        {
            if (has)
            {
                // Unsubscribes before retrying, so one network change triggers one retry.
                NetMonitorSingleton.Instance.OnNetChanged -= WaitForReqeustServer;
                RequestServer();
			}
        }

        /// <summary>
        /// 请求场景数据
        /// </summary>
        private void RequestSceneData(Action<bool> callback, int offset = 0)
        {
            // Asks for version 1 scenes without an update-time filter, 100 per page starting at
            // offset. The count field of the response is compared with offset to decide on paging.
            ServerManager.Instance.GetLatestScene(0, 1, offset, 100, (success, msg) =>
            {
                if (success)
                {
                    var obj = JObject.Parse(msg);
                    var amount = obj["count"]?.ToObject<int>() ?? 0;
                    var arr = obj["items"]?.ToObject<List<JObject>>();
                    // A response without an items array ends here without invoking the callback or
                    // the completed event.
                    if (arr != null)
                    {
                        arr.ForEach(jobject =>
                        {
                            var data = new ServerConfigData(jobject);
                            bool need = false;
                            SceneData old = null;
                            // A known id only changes when ParseData accepts a newer update. A
                            // local scene then has its config rewritten in its folder.
                            if (_sceneDataDict.ContainsKey(data.Id))
                            {
                                old = _sceneDataDict[data.Id];
                                if (old.ParseData(data))
                                {
                                    if (old.Local)
                                    {
                                        need = true;
                                        string sceneRootPath = Path.Combine(PPTSceneController.Instance.ScenesPath, old.Id);
                                        old.SaveConfig(sceneRootPath);
                                    }
                                }
                            }
                            else//如果不存在就判断是不是id修改了，如果id修改了需要，重新组织
                            {
                                old = new SceneData();
                                // A new id whose Guid matches an entry keyed by that Guid takes
                                // over that entry: the entry is removed, reparsed with the new
                                // data and stored under the new id.
                                if (old.ParseData(data))
                                {
                                    need = true;
                                    string guid = old.Guid;
                                    string id = data.Id;
                                    if (!string.IsNullOrEmpty(guid) && _sceneDataDict.ContainsKey(guid))
                                    {
                                        SceneData sceneData = _sceneDataDict[guid];
                                        _sceneDataDict.Remove(guid);
                                        // If this parse is rejected, the Guid entry stays removed
                                        // and nothing is stored under the new id.
                                        if (sceneData.ParseData(data))
                                        {
                                            _sceneDataDict[id] = sceneData;
                                            if (sceneData.Local)
                                            {
                                                string sceneRootPath = Path.Combine(PPTSceneController.Instance.ScenesPath, id);
                                                // For a local scene, the config is written to a
                                                // folder named after the new id and the controller
                                                // is pointed from the Guid to that folder. Resources
                                                // are then fetched and the Guid-named folder is
                                                // deleted.
                                                sceneData.SaveConfig(sceneRootPath);
                                                PPTSceneController.Instance.UpdateItemSceneData(guid, sceneRootPath);
                                                DownloadSceneRes(sceneData);
                                                string oldPath = Path.Combine(PPTSceneController.Instance.ScenesPath, guid);
                                                if (Directory.Exists(oldPath))
                                                {
                                                    try
                                                    {
                                                        Directory.Delete(oldPath, true);
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        LogHelper.LogError(e, "");
                                                    }
                                                }
                                            }
                                        }                                    
                                    }
                                    else
                                    {
                                        _sceneDataDict[id] = old;
                                    }
                                }
                            }

                            if (need)
                            {
                                // Only entries that changed are acted on. A default one raises the
                                // change event, and an entry is reloaded when it is the scene
                                // loading or, with nothing loading, the default one.
                                if (old.Default)
                                {
                                    _onCurrentSceneChanged.Invoke(old);
                                }
                                if (old == LoadingScene || (LoadingScene == null && old.Default))
                                {
                                    LoadScene(old);
                                }
                            }
                        });
                        // An empty page stops paging, even while count is above the offset.
                        offset += arr.Count;
                        // For example, with a count of 250, pages start at 0, 100 and 200. After
                        // the third page, offset is 250 and the callback and completed event fire.
                        if (arr.Count > 0 && amount > offset)
                        {
                            RequestSceneData(callback, offset);
                        }
                        else
                        {
                            callback?.Invoke(true);
                            _onLoadOnlineSceneCompeleted.Invoke();
                        }
                    }
                }
                else
                {
                    callback?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// 遍历获取所有使用场景的次数和
        /// </summary>
        /// <param name="offset"></param>
        private void RequestSceneUsedTime(int offset = 0)
        {
            // Pages the usage counts 100 at a time and writes them into known scenes. A missing
            // used_time counts as 0, and a failed page stops the paging without any report.
            ServerManager.Instance.GetSceneUsedTimes(offset, 100, (success, msg) => {
                if (success)
                {
                    var obj = JObject.Parse(msg);
                    var amount = obj["count"]?.ToObject<int>() ?? 0;
                    var arr = obj["items"]?.ToList();
                    if (arr != null)
                    {
                        arr.ForEach(item =>
                        {
                            string id = item["id"]?.ToString();
                            int usedTimes = item["used_time"]?.ToObject<int>() ?? 0;
                            if (!string.IsNullOrEmpty(id) && _sceneDataDict.ContainsKey(id))
                            {
                                _sceneDataDict[id].UsedTimes = usedTimes;
                            }
                        });
                        offset += arr.Count;
                        if (arr.Count > 0 && amount > offset)
                        {
                            RequestSceneUsedTime(offset);
                        }
                    }
                }
            });
        }

        private void RequestSceneTagConfig()
        {
            // Fetches label version 1. The file under _tagsConfigPath is rewritten only when
            // ParseJson reports a change.
            ServerManager.Instance.GetLatestLabels(1, ((success, msg) =>
            {
                if (success)
                {
                    bool configChanged = _tagConfig.ParseJson(msg);
                    if (configChanged)
                    {
                        _tagConfig.SaveConfig(_tagsConfigPath);
                    }
                    LogHelper.Log("场景标签配置请求成功", LogHelper.LogType.Info);
                }
                else
                {
                    LogHelper.LogError("场景标签配置请求失败");
                }
            }));
        }

        private void OnSaveSceneInfoStartEvent(string dataId)
        {
            // Before the controller saves scene info, the cover is copied from ResPath into the
            // scene folder, overwriting any copy. OnSaveSceneInfoCompleteEvent removes it again.
            if (!string.IsNullOrEmpty(dataId) && _sceneDataDict.ContainsKey(dataId))
            {
                SceneData data = this._sceneDataDict[dataId];
                if (!string.IsNullOrEmpty(data.Cover))
                {
                    string path = Path.Combine(SceneResourceManager.Instance.ResPath, data.Cover);
                    if(File.Exists(path))
                    {
                        try
                        {
                            File.Copy(path, Path.Combine(Path.Combine(PPTSceneController.Instance.ScenesPath, dataId), data.Cover), true);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e, "");
                        }
                    }
                }
            }
        }

        private void OnSaveSceneInfoCompleteEvent(string dataId)
        {
            if (!string.IsNullOrEmpty(dataId) && _sceneDataDict.ContainsKey(dataId))
            {
                SceneData data = this._sceneDataDict[dataId];
                if(!string.IsNullOrEmpty(data.Cover))
                {
                    // Deletes the cover copy placed by OnSaveSceneInfoStartEvent.
                    string destPath = Path.Combine(Path.Combine(PPTSceneController.Instance.ScenesPath, dataId), data.Cover);
                    if (File.Exists(destPath))
                    {
                        try
                        {
                            File.Delete(destPath);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e, "");
                        }
                    }
                }
            }
        }

        private void OnParseSceneInfoEvent(string dataId, List<string> names)
        {
            if (names != null && !string.IsNullOrEmpty(dataId) && _sceneDataDict.ContainsKey(dataId))
            {
                var sceneData = _sceneDataDict[dataId];
                // A null Cover matches no name. The match is moved
                // into ResPath under its name without extension.
                string newPath = names.Find(name => sceneData.Cover != null && name.Contains(sceneData.Cover));
                if (!string.IsNullOrEmpty(newPath) && File.Exists(newPath))
                {
                    // The matched path is removed from the caller's list before the file is copied
                    // and deleted, which amounts to a move.
                    names.Remove(newPath);
                    try
                    {
                        //如果AB包解压的时候直接解压在获取图片的目录就可以不拷贝了
                        File.Copy(newPath, Path.Combine(SceneResourceManager.Instance.ResPath, Path.GetFileNameWithoutExtension(newPath)), true);
                        File.Delete(newPath);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }
                }
            }
        }

        #region 事件处理
        private void OnLoadSceneInfoEvent(ItemSceneData data, bool isDefaulte, bool isInit)
        {
            string id = data.Id;
            if (!string.IsNullOrEmpty(id))
            {
                SceneData sceneData;
                if (_sceneDataDict.ContainsKey(id))
                {
                    sceneData = _sceneDataDict[id];
                }
                else
                {
                    sceneData = new SceneData();
                }
                // The saved config at ScenesPath/id/id, written by SaveConfig, takes precedence
                // over the legacy fields of data.
                string confPath = Path.Combine(PPTSceneController.Instance.ScenesPath, id + "/" + id);
                if (File.Exists(confPath))
                {
                    sceneData.ParseFile(confPath);
                }
                else
                {
                    sceneData.ParseOldData(data);
                }
                if (sceneData != null)
                {
                    // Local means ResFactory returns a non-empty path for the Guid; the file
                    // itself is not checked here.
                    sceneData.Local = !string.IsNullOrEmpty(ResFactory.Instance.GetFilePathByResourceId(sceneData.Guid, "", "", ""));
                    // During initial loading, only local or default scenes enter the catalog, and
                    // the default one becomes current and loads. Later events always register and
                    // load the scene.
                    if(isInit)
                    {
                        if (sceneData.Local || isDefaulte)
                        {
                            _sceneDataDict[id] = sceneData;
                            if (isDefaulte)
                            {
                                CurrentScene = sceneData;
                                LoadScene(sceneData);
                            }
                        }
                    }
                    else
                    {
                        _sceneDataDict[id] = sceneData;
                        LoadScene(sceneData);
                    }
                }
            }
            else
            {
                LogHelper.LogError("旧场景数据，需要兼容处理");
            }
        }

        private void OnSceneLoadStartEvent(string id)
        {
            if (!string.IsNullOrEmpty(id) && _sceneDataDict.ContainsKey(id))
            {
                SceneData sceneData = _sceneDataDict[id];
                // Only known ids are handled. The scene becomes both current and loading, and its
                // cover is shown as the background.
                CurrentScene = sceneData;
                LoadingScene = sceneData;
                SetSceneImageBg(CurrentScene);
            }
        }

        private void OnSceneLoadCompletedEvent(string id, bool isSuccess)
        {
            LoadingScene = null;
            if (!isSuccess)
            {
                // On failure, CurrentScene falls back to the controller's default scene if that
                // scene is in the catalog.
                string defaultId = PPTSceneController.Instance.GetDefaultSceneDataId();
                if (_sceneDataDict.ContainsKey(defaultId))
                {
                    CurrentScene = _sceneDataDict[defaultId];
                }
            }
            else
            {
                // On success the image background is hidden, the post-processing of CurrentScene
                // is announced under the loaded id, and the part scenes start.
                ImageBgComponent.ImageScene.Instance.GObject?.SetActive(false);
                var postprocessing = CurrentScene.Postprocessing;
                _onScenePostProgressing.Invoke(id, postprocessing);
                LoadPartScenes(id);
            }

            // Waiting actions run after both outcomes.
            CallWaitForFirstSceneLoadCompletedAction();
        }

        public void WaitForFirstSceneLoadCompleted(Action action)
        {
            // Actions wait only while the first scene is loading; otherwise they run at once. A
            // null action is allowed.
            if(PPTSceneController.Instance.IsFirstScene()&&LoadingScene!=null)
            {
                _waitForFirstSceneLoadCompletedAction.Add(action);
            }
            else
            {
                action?.Invoke();
            }
        }


        private void CallWaitForFirstSceneLoadCompletedAction()
        {
            if(_waitForFirstSceneLoadCompletedAction.Count!=0)
            {
                // Each action runs in its own try block, so one failure does not stop the others.
                // The list is cleared afterwards.
                _waitForFirstSceneLoadCompletedAction.ForEach(action =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }
                });
                _waitForFirstSceneLoadCompletedAction.Clear();
            }
        }



        #endregion
    }
}
