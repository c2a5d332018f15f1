/*
 * Keeps the catalogue of slide scenes read from a scenes folder and controls which one is shown,
 * loading each through the SceneMgr scene service. LoadConfig fills the list by parsing every
 * subfolder and picks the starting scene from PPTSceneConfig.json. LoadScene then swaps scenes: it
 * keeps the outgoing scene hidden in PreScene, with its render settings saved in a memento, until
 * the new load reports success or failure. DefaultScene, PreScene and the memento stack are shared
 * by LoadScene, CancelLoadingScene, the active-scene handler and Release, and asynchronous load
 * callbacks act only while their scene is still DefaultScene. Initialize attaches the handler;
 * Release tears everything down and detaches it.
 */
using Newtonsoft.Json.Linq;
using SceneMgr;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PriviZo.PPTSceneModule
{
    /// <summary>
    /// A process-wide singleton that owns the scene list and the current/previous scene pair; all
    /// state lives on the single instance.
    /// </summary>
    public class PPTSceneManager
    {
        #region 单例
        private static object locker = new object();

        private static PPTSceneManager _instance;

        public static PPTSceneManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from
                // creating two instances.
                if (_instance == null)
                {
                    lock(locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PPTSceneManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// 默认场景
        /// </summary>
        public ItemScene DefaultScene { get; private set; }
        /// <summary>
        /// 前场景
        /// </summary>
        public ItemScene PreScene { get; private set; }
        /// <summary>
        /// 子场景列表
        /// </summary>
        private readonly List<ItemScene> _itemSceneList = new List<ItemScene>();
        /// <summary>
        /// 场景配置信息
        /// </summary>
        private PPTSceneConfig _sceneConfig;

        #region 撤销恢复功能
        /// <summary>
        /// 备忘录
        /// </summary>
        private readonly Caretaker _caretaker = new Caretaker();
        #endregion

        /// <summary>
        /// Private, so the only way to obtain the manager is through Instance.
        /// </summary>
        private PPTSceneManager()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Initialize()
        {
            // Calling Initialize twice would attach the handler twice; Release is the only place
            // it is detached.
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        }

        /// <summary>
        /// The memento is popped on every active-scene change, but render settings are restored
        /// from it only when no previous scene is being held, that is, when no LoadScene swap is
        /// pending.
        /// </summary>
        private void SceneManager_activeSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
        {
            IMemento memento = _caretaker.PopMemento();
            if (PreScene == null)
            {
                memento?.Read(); // 加载其他场景的时候需要恢复渲染
            }
        }

        #region 场景管理相关

        /// <summary>
        /// 加载场景编辑的配置文件
        /// </summary>
        public void LoadConfig(string configPath, string scenesPath, Action<ItemScene> callback)
        {
            // An empty path leaves the list, DefaultScene and _sceneConfig untouched and never
            // calls the callback.
            if (string.IsNullOrEmpty(configPath) || string.IsNullOrEmpty(scenesPath)) return;
           
            var scenePaths = Directory.GetDirectories(scenesPath);

            // Each subfolder is parsed on its own; folders that fail to parse are skipped, and
            // folders whose Id is already listed update the existing entry instead of adding a new
            // one.
            AddItemScenes(scenePaths);
            List<string> ids = new List<string>();
            _itemSceneList.ForEach(item =>
            {
                if (item?.ItemSceneData != null)
                {
                    // Entries without an Id are logged by Guid, e.g. "guid:abc", so the log still
                    // names every loaded scene.
                    ids.Add(!string.IsNullOrEmpty(item.ItemSceneData.Id) ? item.ItemSceneData.Id : string.Format("guid:{0}", item.ItemSceneData.Guid));
                }
            });
            
            string strIds = string.Join(",", ids.ToArray());

            LogHelper.Log(string.Format("{0} 本地场景数：{1} ids:[{2}]", GetType(), _itemSceneList.Count, strIds), LogHelper.LogType.Info);

            // With no scenes the config file is not read, so _sceneConfig stays null and
            // SaveConfig will write nothing.
            if (_itemSceneList.Count == 0) return;

            string configFileName = Path.Combine(configPath, "PPTSceneConfig.json");
            JObject sceneConfigJObject = JsonHelper.ParseConfig(configFileName);
            _sceneConfig = new PPTSceneConfig(sceneConfigJObject);
            // 默认场景
            string defaultSceneId = _sceneConfig.DefaultSceneId;
            if (!string.IsNullOrEmpty(defaultSceneId))
            {
                // If the configured Id matches no scene, Find returns null and the fallback below
                // runs.
                DefaultScene = _itemSceneList.Find(data => data?.ItemSceneData?.Id == defaultSceneId);
            }

            if (DefaultScene == null)
            {
                // Fallback: the first listed scene that has a non-empty Id becomes the default.
                DefaultScene = _itemSceneList.Find(data => !string.IsNullOrEmpty(data?.ItemSceneData?.Id));
            }
            // The callback runs once per listed scene, in list order, after DefaultScene is
            // chosen.
            _itemSceneList.ForEach(callback);
        }
        
        /// <summary>
        /// 添加场景集
        /// </summary>
        /// <param name="paths"></param>
        private void AddItemScenes(string[] paths)
        {
            if (paths == null) return;

            foreach (string path in paths)
            {
                AddItemScene(path);
            }
        }

        /// <summary>
        /// 添加场景，编辑器里面使用
        /// </summary>
        /// <param name="scenePath">场景文件夹路径</param>
        public bool AddItemScene(string scenePath)
        {
            // Returns false when the folder cannot be parsed, because ParseSceneInfo then returns
            // null.
            ItemScene itemScene = ParseSceneInfo(scenePath);

            return AddItemScene(itemScene);
        }

        /// <summary>
        /// 添加场景的数据信息。每一页的场景的数据信息代表
        /// </summary>
        /// <param name="itemScene"></param>
        public bool AddItemScene(ItemScene itemScene)
        {
            bool result = false;
            if (itemScene != null)
            {
                // Adding the same instance again is refused with false; this is a reference check,
                // separate from the Id match below.
                if (_itemSceneList.Contains(itemScene))
                {
                    LogHelper.Log(string.Format("{0} AddItemScene 重复添加场景信息 {1} {2}", GetType(), itemScene.ItemSceneData.Id, itemScene.ItemSceneData.Name), LogHelper.LogType.Info);
                    return result;
                }
                
                // A different object with the same Id does not create a second entry: its data is
                // merged into the existing entry and the call still returns true.
                ItemScene findItemScene = _itemSceneList.Find(item => item.ItemSceneData.Id == itemScene.ItemSceneData.Id);
                if (findItemScene != null)
                {
                    findItemScene.ItemSceneData.UpdateJObject(itemScene.ItemSceneData.GetJObject());
                }
                else
                {
                    _itemSceneList.Add(itemScene);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 移除指定的列表元素
        /// </summary>
        /// <param name="removeFunc"></param>
        public void RemoveItemSceneByPredicate(Predicate<ItemScene> removeFunc)
        {
            if (removeFunc != null)
            {
                // FindAll builds a separate list, so removing from _itemSceneList inside the loop
                // does not disturb the iteration. Entries are only dropped from the list; their
                // loaded objects are not unloaded here, and PreScene is not cleared.
                List<ItemScene> itemSceneList = _itemSceneList.FindAll(removeFunc);
                itemSceneList.ForEach(item =>
                {
                    if (item == DefaultScene)
                    {
                        DefaultScene = null;
                    }
                    _itemSceneList.Remove(item);
                });
            }
        }

        /// <summary>
        /// 解析场景信息
        /// </summary>
        /// <param name="scenePath"></param>
        public ItemScene ParseSceneInfo(string scenePath)
        {
            ItemScene itemScene = new ItemScene();

            // Returns null when Parse reports failure, so callers can test for null instead of
            // checking a flag.
            return itemScene.Parse(scenePath) ? itemScene : null;
        }

        /// <summary>
        /// 取消加载场景
        /// </summary>
        public bool CancelLoadingScene()
        {
            bool result = false;
            // Only meaningful while a LoadScene swap is pending. The scene being loaded is
            // unloaded and the held previous scene is made current and shown again. The pending
            // load's completion callback then sees that its scene is no longer DefaultScene and
            // does nothing.
            if (PreScene != null && PreScene != DefaultScene)
            {
                RemoveScene(DefaultScene);
                DefaultScene = PreScene;
                PreScene = null;
                ShowScene(DefaultScene);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        public void LoadScene(string dataId, Action<ItemScene> startCallback,
            Action<ItemScene, bool> completeCallback,
            Action<float> loadingCallback)
        {
            try
            {
                // An unknown or empty dataId gives null, which falls through to the failure
                // callbacks at the end.
                ItemScene nextScene = GetSceneByDataId(dataId);
                if (nextScene?.ItemSceneData != null)
                {
                    // 0 加载  1 正在加载中 2 加载完成
                    int status = 0;
                    if (!string.IsNullOrEmpty(nextScene.SceneID))
                    {
                        SceneMgr.Scene csScene = SceneManager.Instance.GetScene(nextScene.SceneID);
                        // The scene counts as already requested when its runtime scene has a root
                        // child whose BuildParam equals the data Guid.
                        SceneNodeDescriptor node = (csScene != null) ? csScene.Root?.Children?.Find(child => child.BuildParam == nextScene.ItemSceneData.Guid) : null;
                        if (node != null)
                        {
                            // Status 1 (still loading) returns without invoking any callback.
                            // Status 2 (node exists and object is loaded) reports success at once.
                            // Status 0 starts a new load.
                            if (node.IsLoading)
                            {
                                status = 1;
                            }
                            else if (nextScene.ItemSceneGObj != null)
                            {
                                status = 2;
                            }
                        }
                    }

                    if (status == 0)
                    {
                        SceneMgr.Scene scene = SceneManager.Instance.CreateScene(false);
                        if (scene != null)
                        {
                            // Only one previous scene is kept, so an older held scene is unloaded
                            // before the current one takes its place.
                            if (PreScene != null)
                            {
                                RemoveScene(PreScene);
                            }
                            // The current scene is hidden rather than unloaded, so a failed or
                            // cancelled load can bring it back without reloading. Its render
                            // settings are pushed now and read back only if the load fails.
                            if (!string.IsNullOrEmpty(DefaultScene?.SceneID))
                            {
                                PreScene = DefaultScene;
                                HideScene(PreScene);
                                
                                var mem = new RenderSettingsMemento(); // 此处回退预加载场景需要保存渲染设置
                                mem.Write();
                                _caretaker.PushMemento(mem);
                            }

                            // DefaultScene switches to the new scene before loading finishes, so
                            // both callbacks below can tell whether a later LoadScene or
                            // CancelLoadingScene has replaced it.
                            DefaultScene = nextScene;
                            DefaultScene.SceneID = scene.SceneID;
                            startCallback?.Invoke(nextScene);
                            scene.CreateSceneNode(nextScene.ItemSceneData.Guid, SceneNodeType.Instance,
                                (sceneNode, isSuccess) =>
                                {
                                    // 加载新的场景成功，删除预加载场景和场景
                                    if (nextScene == DefaultScene)
                                    {
                                        nextScene.ItemSceneGObj = (isSuccess) ? sceneNode?.RealObject : null;
     
                                        if (PreScene != null)
                                        {
                                            // The saved render settings are popped in both
                                            // outcomes, but read only on failure; on success the
                                            // new scene's settings stay in effect.
                                            IMemento memento = _caretaker.PopMemento();
                                            if (isSuccess)
                                            {
                                                // 新场景预加载
                                                if (PreScene != DefaultScene)
                                                {
                                                    RemoveScene(PreScene);
                                                    PreScene = null;
                                                }
                                                else
                                                {
                                                    PreScene = null;
                                                }
                                            }
                                            else
                                            {
                                                // 如果不是预加载
                                                if (PreScene != DefaultScene)
                                                {
                                                    RemoveScene(DefaultScene);
                                                }
                                                else
                                                {
                                                    DefaultScene = null;
                                                }
                                                ShowScene(PreScene);
                                                DefaultScene = PreScene;
                                                PreScene = null;
                                                memento?.Read(); 
                                            }
                                        }
                                        completeCallback?.Invoke(nextScene, isSuccess);
                                    }
                                },
                                (sceneNode) =>
                                {
                                    if (nextScene == DefaultScene)
                                    {
                                        // Progress is forwarded only while this scene is still the
                                        // one being shown.
                                        loadingCallback?.Invoke(sceneNode.Progress);
                                    }
                                },
                                null,
                                null
                                );
                        }
                        else
                        {
                            // If no runtime scene can be created, both callbacks still fire, and
                            // completion reports false.
                            LogHelper.Log(string.Format("{0} {1} {2} 创建场景失败", GetType(), dataId, nextScene.ItemSceneData.Name), LogHelper.LogType.Info);
                            startCallback?.Invoke(nextScene);
                            completeCallback?.Invoke(nextScene, false);
                        }
                    }
                    else
                    {
                        if (status == 1)
                        {
                            // No callback is invoked here, so callers waiting on this request get
                            // no completion from this call.
                            LogHelper.Log(string.Format("{0} {1} {2} 场景正在加载中，不需要重复加载", GetType(), dataId, nextScene.ItemSceneData.Name), LogHelper.LogType.Info);
                        }
                        else if (status == 2)
                        {
                            LogHelper.Log(string.Format("{0} {1} {2} 场景已经被加载，不需要重复加载", GetType(), dataId, nextScene.ItemSceneData.Name), LogHelper.LogType.Info);
                            startCallback?.Invoke(nextScene);
                            completeCallback?.Invoke(nextScene, true);
                        }
                    }
                }
                else
                {
                    // Reached when dataId matches no scene or the scene has no data; nextScene may
                    // be null here.
                    startCallback?.Invoke(nextScene);
                    completeCallback?.Invoke(nextScene, false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "LoadScene");
                // Any exception during setup is reported as a failed completion with a null scene;
                // startCallback may or may not have run by then.
                completeCallback?.Invoke(null, false);
            }
        }

        /// <summary>
        /// 加载部分的场景
        /// </summary>
        public void LoadPartScene(string dataId, string guid, Action<ItemScene> startCallback, Action<ItemScene, bool> completeCallback, Action<float> loadingCallback = null)
        {
            // A part scene is added into the runtime scene of an already created item scene, keyed
            // by guid in PartSceneGObjDict.
            if (!string.IsNullOrEmpty(dataId) && !string.IsNullOrEmpty(guid))
            {
                ItemScene itemScene = GetSceneByDataId(dataId);
                if (!string.IsNullOrEmpty(itemScene?.SceneID))
                {
                    SceneMgr.Scene csScene = SceneManager.Instance.GetScene(itemScene.SceneID);
                    // A guid that is already in the dictionary is reported as a failure without
                    // reloading. Note that startCallback is not invoked on any failure path of
                    // this method.
                    if (csScene != null && !itemScene.PartSceneGObjDict.ContainsKey(guid))
                    {
                        startCallback?.Invoke(itemScene);

                        csScene.CreateSceneNode(guid, SceneNodeType.PartScene
                            , (sceneNode, isSuccess) =>
                            {
                                if (isSuccess)
                                {
                                    // The object is recorded only on success, so a failed part
                                    // load can be requested again later.
                                    itemScene.PartSceneGObjDict[guid] = sceneNode?.RealObject;
                                }
                                completeCallback?.Invoke(itemScene, isSuccess);
                            }
                            , (sceneNode) =>
                            {
                                loadingCallback?.Invoke(sceneNode.Progress);
                            }
                            , null
                            , null);
                    }
                    else
                    {
                        completeCallback?.Invoke(itemScene, false);
                    }
                }
                else
                {
                    completeCallback?.Invoke(itemScene, false);
                }
            }
            else
            {
                completeCallback?.Invoke(null, false);
            }
        }

        /// <summary>
        /// 删除场景
        /// </summary>
        /// <param name="itemScene"></param>
        public void RemoveScene(ItemScene itemScene)
        {
            try
            {
                if (itemScene != null)
                {
                    // Unloads and deletes the runtime scene, then destroys the instantiated
                    // objects. The ItemScene itself stays in the list and can be loaded again,
                    // because its SceneID is cleared.
                    SceneMgr.Scene scene = SceneManager.Instance.GetScene(itemScene.SceneID);
                    if (scene != null)
                    {
                        scene.Unload();
                        SceneManager.Instance.DeleteScene(scene);
                    }
                    itemScene.SceneID = null;
                    // Object.Destroy is deferred to the end of the frame, while inside the Unity
                    // editor DestroyImmediate is used so the objects are removed at once.
                    if (!Application.isEditor)
                    {
                        foreach (GameObject gobj in itemScene.PartSceneGObjDict.Values)
                        {
                            UnityEngine.Object.Destroy(gobj);
                        }
                        UnityEngine.Object.Destroy(itemScene.ItemSceneGObj);
                    }
                    else
                    {
                        foreach (GameObject gobj in itemScene.PartSceneGObjDict.Values)
                        {
                            UnityEngine.Object.DestroyImmediate(gobj);
                        }
                        UnityEngine.Object.DestroyImmediate(itemScene.ItemSceneGObj);
                    }
                    itemScene.ItemSceneGObj = null;
                    itemScene.PartSceneGObjDict.Clear();
                    // Called after the references are dropped, so assets that only the destroyed
                    // objects used can be freed.
                    Resources.UnloadUnusedAssets();
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }

        /// <summary>
        /// 隐藏场景
        /// </summary>
        private void HideScene(ItemScene itemScene)
        {
            // Deactivating the root keeps the loaded scene in memory so ShowScene can reveal it
            // again without a reload.
            if (itemScene != null)
            {
                SceneMgr.Scene scene = SceneManager.Instance.GetScene(itemScene.SceneID);
                scene?.Root?.RealObject?.SetActive(false);
            }
        }

        /// <summary>
        /// 显示场景
        /// </summary>
        /// <param name="itemScene"></param>
        private void ShowScene(ItemScene itemScene)
        {
            if (itemScene != null)
            {
                SceneMgr.Scene scene = SceneManager.Instance.GetScene(itemScene.SceneID);
                scene?.Root?.RealObject?.SetActive(true);
            }
        }

        /// <summary>
        /// 根据场景UID获取列表信息
        /// </summary>
        public ItemScene GetSceneByID(string sceneId)
        {
            ItemScene item = null;

            if (_itemSceneList != null && !string.IsNullOrEmpty(sceneId))
            {
                // Matches the runtime SceneID that LoadScene assigns, not the data Id, so it only
                // finds scenes that have been created and not yet removed.
                item = _itemSceneList.Find(s => sceneId.Equals(s.SceneID));
            }

            return item;
        }

        /// <summary>
        /// 根据场景数据GUID获取列表信息
        /// </summary>
        public ItemScene GetSceneByDataGuid(string guid)
        {
            ItemScene item = null;

            if (_itemSceneList != null && !string.IsNullOrEmpty(guid))
            {
                // Returns the first listed scene whose data Guid matches; a null or empty guid
                // gives null.
                item = _itemSceneList.Find(s => guid.Equals(s.ItemSceneData.Guid));
            }

            return item;
        }

        /// <summary>
        /// 根据场景数据ID获取列表信息
        /// </summary>
        public ItemScene GetSceneByDataId(string id)
        {
            ItemScene item = null;

            if (_itemSceneList != null && !string.IsNullOrEmpty(id))
            {
                // Returns the first listed scene whose data Id matches; a null or empty id gives
                // null.
                item = _itemSceneList.Find(s => id.Equals(s.ItemSceneData.Id));
            }

            return item;
        }

        /// <summary>
        /// 保存配置数据
        /// </summary>
        /// <param name="path"></param>
        public void SaveConfig(string path)
        {
            // Writes nothing until LoadConfig has created _sceneConfig, which needs at least one
            // scene.
            if (!string.IsNullOrEmpty(path) && _sceneConfig != null)
            {
                string configFileName = Path.Combine(path, "PPTSceneConfig.json");

                ItemScene tempDefaultScene = DefaultScene;

                // Scenes whose LoadType is "Temp" are never saved as the default; the first
                // non-Temp scene in the list is used instead.
                if (tempDefaultScene?.ItemSceneData == null || tempDefaultScene.ItemSceneData.LoadType == "Temp")
                {
                    tempDefaultScene = _itemSceneList.Find(item => item?.ItemSceneData != null && item.ItemSceneData.LoadType != "Temp");
                }

                // If no suitable scene exists, the previously loaded default Id and name are
                // written back unchanged.
                if (tempDefaultScene?.ItemSceneData != null)
                {
                    _sceneConfig.DefaultSceneId = tempDefaultScene.ItemSceneData.Id;
                    _sceneConfig.DefaultSceneName = tempDefaultScene.ItemSceneData.Name;
                }

                JsonHelper.SaveConfig(_sceneConfig.GetJObject(), configFileName);
            }
        }
        
        /// <summary>
        /// Deletes the folder named by the Id of each "Temp" scene under scenesPath, recursively. A
        /// failure is logged and the loop moves on to the next scene. The entries stay in the list.
        /// </summary>
        public void CleanTempSceneFile(string scenesPath)
        {
            if (!Directory.Exists(scenesPath)) return;

            _itemSceneList.ForEach(itemScene =>
            {
                if (itemScene?.ItemSceneData?.LoadType == "Temp")
                {
                    try
                    {
                        string path = Path.Combine(scenesPath, itemScene.ItemSceneData.Id);
                        if (Directory.Exists(path))
                        {
                            Directory.Delete(Path.Combine(scenesPath, itemScene.ItemSceneData.Id), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }
                }
            });
        }
        
        public void Release()
        {
            // The current and held scenes are unloaded first. RemoveScene is then run on every
            // listed scene, which also covers scenes that were already unloaded, since their
            // cleared SceneID finds no runtime scene.
            if (DefaultScene != null)
            {
                RemoveScene(DefaultScene);
                DefaultScene = null;
            }

            if (PreScene != null)
            {
                RemoveScene(PreScene);
                PreScene = null;
            }
            _itemSceneList.ForEach(RemoveScene);
            _itemSceneList.Clear();
            _caretaker.Clear();
            // Detaches the handler attached in Initialize; the singleton instance itself survives
            // and can be initialized again.
            UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }
        #endregion

    }
}
