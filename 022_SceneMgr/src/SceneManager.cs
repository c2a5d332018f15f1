/*
 * Keeps a single, lazily created registry of Scene objects keyed by GUID string, and handles
 * creating, finding, cloning into and deleting those scenes. The first access to Instance also
 * creates a persistent tagged GameObject and starts the agent system with two lookup callbacks
 * that read the registry. Package loading fetches an asset file by resource ID through ResFactory
 * and passes its local path to ScenesLoader. Saving gathers dependency resource IDs from every
 * scene, packs to a cache file with ScenesPacker, then creates or updates a remote resource
 * through ResTransferCompontent. The shared isPackageDoing flag and packageResID link the save
 * methods together.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ActionSystemShell;
using ResTransfer;
using GarreLor;
using System.Linq;
using Tomato;

namespace SceneMgr
{
    /// <summary>
    /// 场景管理（单例）
    /// 1.场景的创建于删除
    /// 2.资源安包于解包接口
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Lock object used only to serialize the first creation of the singleton.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Holder object made once, together with the instance.
        /// </summary>
        internal static GameObject GO;
        /// <summary>
        /// Marked volatile so that a thread doing the unlocked first check sees the instance
        /// written inside the lock.
        /// </summary>
        private static volatile SceneManager instance = null;
        public static SceneManager Instance
        {
            get
            {
                // The unlocked check means the lock is taken only while the instance is still
                // null, not on every access.
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Second check under the lock: another thread may have created the
                        // instance between the first check and taking the lock, and without this
                        // check two managers would be built.
                        if (instance == null)
                        {
                            // The instance is assigned before the agent system is initialized,
                            // because the callbacks passed to Init read instance when they run
                            // later.
                            instance = new SceneManager();
                            GO = new GameObject("(Singleton)SceneManager");
                            // Because of this tag, IsSceneNode returns true for the holder object
                            // too.
                            GO.AddComponent<SceneNodeTagComponent>();
                            // Keeps the holder alive across Unity scene loads.
                            UnityEngine.Object.DontDestroyOnLoad(GO);
                            // The agent system runs the scripts bound to scene objects (AgentScriptBinder): it starts with
                            // the scene manager, finding objects by their scene node's guid.
                            AgentSystemMaster.singleton.Init(guid => instance.Scenes.Select(s => s.Root.GetSceneNode(guid)).FirstOrDefault(n => n != null)?.RealObject,
                                go => instance.FindSceneNode(go)?.Guid);
                        }
                    }
                }
                return instance;
            }
        }

        //场景容器
        private Dictionary<string, Scene> scenes = new Dictionary<string, Scene>();
        /// <summary>
        /// Scenes that are loaded only to pull their resources into memory. They are kept apart
        /// from scenes, so they never appear in Scenes or GetScene, and each is removed again in
        /// OnPreloadSceneFinished.
        /// </summary>
        private Dictionary<string, Scene> preloadScenes = new Dictionary<string, Scene>();

        //创建场景管理对象
        private SceneManager() { }
        /// <summary>
        /// CloneSceneNode places every clone under this scene's root, so it must be set before
        /// cloning. It becomes null after Clear or after the default scene is deleted.
        /// </summary>
        private Scene defaultScene;

        public event DefaultSceneEvent DefaultSceneChangedEvent;
        /// <summary>
        /// 默认Scene，导入之后如果不为空则为导入Scene，否则为新建Scene
        /// 导入时，如果之前Scene不为空并且是默认场景，则新建Scene为默认Scene
        /// </summary>
        public Scene DefaultScene
        {
            get { return defaultScene; }
            set
            {
                // Reference comparison: assigning the scene that is already the default raises no
                // event, while setting null from DeleteScene or Clear does raise it when a default
                // existed.
                if (defaultScene != value)
                {
                    defaultScene = value;
                    //触发默认场景改变的事件
                    if (DefaultSceneChangedEvent != null)
                    {
                        DefaultSceneChangedEvent.Invoke();
                    }
                }
            }
        }

        public List<Scene> Scenes
        {
            get
            {
                // Returns a new list on each call, so callers can iterate it while scenes are
                // added or deleted. Changing the list does not change the registry.
                return new List<Scene>(scenes.Values);
            }
        }

        /// <summary>
        /// 创建场景
        /// </summary>
        /// <param name="isDefaultScene">是否设为默认场景</param>
        /// <returns>新建的Scene对象</returns>
        public Scene CreateScene(bool isDefaultScene = false)
        {
            // A fresh GUID. InternalCreateScene still checks it against existing keys and
            // regenerates it on a clash.
            var GUID = Guid.NewGuid().ToString();
            return InternalCreateScene(GUID, isDefaultScene);
        }

        public void DownloadResourceOfScene(string resID)
        {
            // Builds a throwaway scene with its own ID to load a resource in Memory mode.
            var SceneID = Guid.NewGuid().ToString();
            Scene scene = new Scene(SceneID);
            // The finish handler is attached and the scene is registered before Load starts. If
            // loading completes at once, the handler then disposes the scene and removes an entry
            // that already exists.
            scene.LoadSceneFinishedEvent += OnPreloadSceneFinished;
            preloadScenes.Add(SceneID, scene);
            scene.Load(resID, LoadMode.Memory);
        }
        public void PreDownload(string resID, Action<bool> downFinished, Action<float> progress = null)
        {
            // An empty or malformed ID reports false straight away, without sending any request.
            if (resID == null || string.IsNullOrEmpty(resID) || !SceneUtil.IsValidGuid(resID))
            {
                if (downFinished != null)
                {
                    downFinished(false);
                }
                return;
            }
            var residList = new List<string>();
            var editResList = new List<string>();
            ResTransferCompontent.Instance.GetResDetail(resID, delegate (ResourceInfoData infoData)
            {
                if (infoData != null)
                {
                    // The dependency list is merged with the custom "DDResource" array. Union
                    // drops duplicates, so [a,b] with [b,c] gives [a,b,c] and three downloads.
                    residList = infoData.GetDependResList();
                    editResList = (infoData.customProperties["DDResource"] as Newtonsoft.Json.Linq.JArray)?.ToObject<List<string>>();
                    if (editResList != null)
                    {
                        residList = residList.Union(editResList).ToList();
                    }
                    // With nothing to download, completion is reported as success at once and no
                    // progress is reported.
                    if (residList == null || residList.Count == 0)
                    {
                        downFinished(true);
                        return;
                    }
                    // Number of finished downloads, shared by all completion closures.
                    var count = 0;
                    var allProgress = new Dictionary<string, float>();
                    for (int i = 0; i < residList.Count; i++)
                    {
                        // Each resource is requested at LOD0 with no style, one request per ID.
                        var model = new DownloadModel(residList[i], LODValue.LOD0, GarreLor.ResStyle.NONE, "");
                        // Every resource starts at 0 in the progress table, so the overall figure
                        // is averaged over all of them from the start.
                        allProgress.Add(residList[i], 0);
                        ResFactory.Instance.PreDownLoad(model, delegate (bool isSuccess)
                        {
                            // Completion is reported once, when the counter reaches the list
                            // length. The flag passed on is the isSuccess of whichever download
                            // finishes last.
                            count++;
                            if (downFinished != null && count == residList.Count)
                            {
                                downFinished(isSuccess);
                            }
                        }, downloadProgress =>
                        {
                            // model is declared inside the loop, so each progress closure updates
                            // the entry for its own resource.
                            var resId = model.ResourceId;
                            if (allProgress.ContainsKey(resId))
                            {
                                allProgress[resId] = downloadProgress;
                            }
                            if (progress != null)
                            {
                                var p = 0f;
                                foreach (var item in allProgress)
                                {
                                    // Overall progress is the mean of the per-resource values.
                                    // With three resources at 1.0, 0.5 and 0, the result is 1/3 +
                                    // 0.5/3 + 0 = 0.5.
                                    p += item.Value / residList.Count;
                                }
                                progress(p);
                            }
                        });
                    }
                }
                else
                {
                    downFinished(false);
                }
            });
        }

        /// <summary>
        /// 获取场景
        /// </summary>
        /// <param name="guid">场景GUID</param>
        /// <returns>Scene对象</returns>
        public Scene GetScene(string guid)
        {
            // The null guard matters because Dictionary.ContainsKey throws on a null key.
            if (guid != null && scenes.ContainsKey(guid))
            {
                return scenes[guid];
            }
            return null;
        }

        /// <summary>
        /// 根据场景名称获取场景，DEV工具专用
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Scene GetSceneByRootName(string name)
        {
            // Uses the non-generic enumerator, whose Value is the Scene. The first scene whose
            // root object name matches wins, in dictionary enumeration order. name must not be
            // null, because Equals is called on it.
            System.Collections.IDictionaryEnumerator enumerator = scenes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (name.Equals((enumerator.Value as Scene)?.RootSceneNode.RealObject.name))
                {
                    return enumerator.Value as Scene;
                }
            }
            return null;
        }

        /// <summary>
        /// 删除场景
        /// </summary>
        /// <param name="guid">场景GUID</param>
        public void DeleteScene(string guid)
        {
            // Unknown or null IDs are ignored, and no event is raised for them.
            if (guid != null && scenes.ContainsKey(guid))
            {
                // Order of steps: dispose the scene, clear the default if it was this scene
                // (raising DefaultSceneChangedEvent), remove the entry, then raise
                // SceneDeletedEvent with the guid.
                scenes[guid]?.Dispose();
                //如果删除的场景为默认场景
                if (guid == defaultScene?.SceneID)
                {
                    DefaultScene = null;
                }
                scenes.Remove(guid);
                //触发删除场景的事件
                if (SceneDeletedEvent != null)
                {
                    SceneDeletedEvent(guid);
                }
            }
        }

        /// <summary>
        /// Copies the GameObject of an existing scene node into a new node of the same type under
        /// the default scene's root, whichever scene the source came from. Returns the new node's
        /// descriptor, or null when go is null, is not a scene node, or is a 3DP node.
        /// </summary>
        public SceneNodeDescriptor CloneSceneNode(GameObject go, SceneNodeLoadSaveEvent loadFinished = null)
        {
            if (go != null)
            {
                var sceneNodeData = instance.FindSceneNode(go);//待克隆的对象
                if (sceneNodeData != null)
                {
                    // Both 3DP node types are refused with a warning.
                    if (sceneNodeData.Type == SceneNodeType.Link3DP || sceneNodeData.Type == SceneNodeType.Copy3DP)
                    {
                        Logger.LogWarning("3dp 类型节点不支持clone");
                        return null;
                    }
                    var uid = Guid.NewGuid().ToString();
                    // The new node gets a fresh GUID and the source's node type.
                    var newSceneNode = defaultScene.RootSceneNode.CreateSceneNode(sceneNodeData.Type, uid);
                    // Instantiate copies the whole hierarchy, including children that are scene
                    // nodes of their own.
                    var instantiateGO = GameObject.Instantiate(go);                           //real对象的克隆object
                    newSceneNode.RealObject = instantiateGO;
                    // The new node takes the source node's BuildParam.
                    newSceneNode.BuildParam = sceneNodeData.BuildParam;
                    //移除克隆对象中指搭载的SceneNodeTagComponent脚本
                    var queue = new Queue<Transform>();
                    // Breadth-first walk from the clone's direct children. The root's own tag is
                    // kept. Any descendant carrying SceneNodeTagComponent is destroyed with its
                    // subtree and its children are not queued, so the clone keeps only the parts
                    // of the source that are not nested scene nodes.
                    foreach (var item in instantiateGO.transform)
                    {
                        queue.Enqueue((Transform)item);
                    }
                    while (queue.Count > 0)
                    {
                        var head = queue.Dequeue();
                        if (head.GetComponent<SceneNodeTagComponent>() != null)
                        {
                            GameObject.Destroy(head.gameObject);
                        }
                        else
                        {
                            foreach (var item in head.transform)
                            {
                                queue.Enqueue((Transform)item);
                            }
                        }
                    }
                    // A copied binder is not kept. A new one is attached through AddBinder with
                    // the source's Lua script name. The source object must then also carry an
                    // AgentScriptBinder.
                    if (instantiateGO.GetComponent<AgentScriptBinder>()!=null)
                    {
                       GameObject.Destroy(instantiateGO.GetComponent<AgentScriptBinder>());
                        var luaScriptName = sceneNodeData.RealObject.GetComponent<AgentScriptBinder>().luaScript;
                        AgentScriptBinder.AddBinder(instantiateGO, luaScriptName);

                        // Instance data is taken from the source node before the property data is
                        // applied to the new node.
                        newSceneNode.InstData = sceneNodeData.SceneNode.InstData;
                        newSceneNode.propertyData.ACProperty.SetAllProertyData();
                    }
                
                    // The new node is attached to the hierarchy relative to the source node's
                    // scene root object.
                    instance.defaultScene.RootSceneNode.SetHierarchy(sceneNodeData.SceneRoot.RealObject, newSceneNode, true, true);
                    // Marked successful at once, since the clone needs no loading.
                    newSceneNode.IsSuccess = true;
                    // The caller's callback gets the loaded node's pooled descriptor and always
                    // gets true, whatever isSuccess the event carries.
                    newSceneNode.LoadFinished += (loadedNode, isSuccess) =>
                    {
                        if (loadFinished != null)
                        {
                            loadFinished(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(loadedNode.GetHashCode()), true);
                        }
                    };
                    // Descriptors are looked up in the pool by the node's hash code, the same key
                    // FindSceneNode uses.
                    return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(newSceneNode.GetHashCode());
                }
            }
            return null;
        }

        public void DeleteScene(Scene scene)
        {
            // scene must be non-null, because its SceneID is read directly.
            DeleteScene(scene.SceneID);
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="resID">资源ID</param>
        public void LoadPackage(string resID, LoadSavePackageEvent loadFinished = null, PackageProgressEvent progressUpdated = null)
        {
            // A null or empty ID does nothing at all: loadFinished is not called.
            if (resID != null && !string.IsNullOrEmpty(resID))
            {
                // The ID is stored before it is validated, so even a malformed ID becomes the
                // target of a later SavePackage.
                packageResID = resID;
                if (!SceneUtil.IsValidGuid(packageResID))
                {
                    if (loadFinished != null)
                    {
                        loadFinished.Invoke(false);
                    }
                    Logger.LogWarning("Load Failed!请输入正确的资源ID");
                    return;
                }
                // The asset file's own download progress is dropped. Only ScenesLoader progress
                // reaches the caller and PackageProgressEvent.
                ResFactory.Instance.GetAssetFile(resID, delegate (DownloadData downLoadData)
                {
                    if (string.IsNullOrEmpty(downLoadData.Error))
                    {
                        ScenesLoader loader = new ScenesLoader(downLoadData.LocalPath);
                        loader.Load((bool isSuccess, List<Scene> scenes) =>
                        {
                            // Clears the shared busy flag when loading completes.
                            isPackageDoing = false;
                            if (loadFinished != null)
                            {
                                loadFinished.Invoke(isSuccess);
                            }
                            if (PackageLoadedEvent != null)
                            {
                                PackageLoadedEvent.Invoke(isSuccess);
                            }
                        }, (float progress) =>
                        {
                            if (progressUpdated != null)
                            {
                                progressUpdated.Invoke(progress);
                            }
                            if (PackageProgressEvent != null)
                            {
                                PackageProgressEvent.Invoke(progress);
                            }
                        }, true);
                    }
                    else
                    {
                        isPackageDoing = false;
                        if (loadFinished != null)
                        {
                            loadFinished(false);
                        }
                        // On a download error, only loadFinished and a log entry report the
                        // failure. PackageLoadedEvent is not raised.
                        Logger.LogWarning("Load Failed!ResID:" + resID);
                    }
                }, progress => { }, false, "CONFIG_FILE");
            }
        }

        /// <summary>
        /// 以叠加方式加载资源
        /// </summary>
        /// <param name="resID"></param>
        /// <param name="loadFinished"></param>
        /// <param name="progressUpdated"></param>
        public void LoadPackageAdditive(string resID, LoadSavePackageEvent loadFinished = null, PackageProgressEvent progressUpdated = null)
        {
            // Same flow as LoadPackage. The only difference is that ScenesLoader.Load gets false
            // rather than true as its last argument, the value LoadPackageFromLocalFile exposes as
            // IsReset.
            if (resID != null && !string.IsNullOrEmpty(resID))
            {
                packageResID = resID;
                if (!SceneUtil.IsValidGuid(packageResID))
                {
                    if (loadFinished != null)
                    {
                        loadFinished.Invoke(false);
                    }
                    Logger.LogWarning("Load Failed!请输入正确的资源ID");
                    return;
                }
                ResFactory.Instance.GetAssetFile(resID, delegate (DownloadData downLoadData)
                {
                    if (string.IsNullOrEmpty(downLoadData.Error))
                    {
                        ScenesLoader loader = new ScenesLoader(downLoadData.LocalPath);
                        loader.Load((bool isSuccess, List<Scene> scenes) =>
                        {
                            isPackageDoing = false;
                            if (loadFinished != null)
                            {
                                loadFinished.Invoke(isSuccess);
                            }
                            if (PackageLoadedEvent != null)
                            {
                                PackageLoadedEvent.Invoke(isSuccess);
                            }
                        }, (float progress) =>
                        {
                            if (progressUpdated != null)
                            {
                                progressUpdated.Invoke(progress);
                            }
                            if (PackageProgressEvent != null)
                            {
                                PackageProgressEvent.Invoke(progress);
                            }
                        }, false);
                    }
                    else
                    {
                        isPackageDoing = false;
                        if (loadFinished != null)
                        {
                            loadFinished(false);
                        }
                        Logger.LogWarning("Load Failed!ResID:" + resID);
                    }
                }, progress => { }, false, "CONFIG_FILE");
            }
        }

        /// <summary>
        /// Loads straight from a local path, with no ID check or busy check. Unlike the remote
        /// loaders, loadFinished also receives the list of loaded scenes.
        /// </summary>
        public void LoadPackageFromLocalFile(string fileName, LoadPackageEvent loadFinished = null, PackageProgressEvent progressUpdated = null, bool IsReset = true)
        {
            ScenesLoader loader = new ScenesLoader(fileName);
            loader.Load((bool isSuccess, List<Scene> scenes) =>
            {
                isPackageDoing = false;
                if (loadFinished != null)
                {
                    loadFinished.Invoke(isSuccess, scenes);
                }
                if (PackageLoadedEvent != null)
                {
                    PackageLoadedEvent.Invoke(isSuccess);
                }
            }, (float progress) =>
            {
                if (progressUpdated != null)
                {
                    progressUpdated.Invoke(progress);
                }
                if (PackageProgressEvent != null)
                {
                    PackageProgressEvent.Invoke(progress);
                }
            }, IsReset);
        }

        public void SavePackageAs(ResourceInfoData resData, bool IsPackRes = false, SavePackageAsEvent saveFinished = null, PackageProgressEvent progressUpdated = null)
        {
            // A save already in progress makes this call log a warning and return without calling
            // saveFinished.
            if (isPackageDoing)
            {
                Logger.LogWarning("Last Package Operation hasn't finished");
                return;
            }
            isPackageDoing = true;
            var cacheDir = ResFactory.Instance.GetCachePath(CachePath.Other);
            // The package file is named after the resource title in the cache directory. For
            // example, cache dir D:/c and title Room give D:/c/Room.3dpp.
            var filePath = cacheDir + "/" + resData.title + ".3dpp";
            var residList = new List<string>();
            // The first-level node resource IDs and Lua dependency IDs of every registered scene
            // are gathered into one list. That list is stored on resData before packing, so it is
            // uploaded with the package.
            foreach (var item in instance.Scenes)
            {
                item.RootSceneNode.CollectFirstLevelSceneNodeResID(ref residList);
                item.RootSceneNode.CollectLuaDependResIDS(ref residList);
            }
            resData.SetDependResList(residList);

            ScenesPacker packer = new ScenesPacker(filePath);
            packer.Pack((bool isSuccess) =>
            {
                // The upload runs only when saveFinished is given, and it runs whatever isSuccess
                // the packer reported. Without a callback, the packed file stays in the cache.
                if (saveFinished != null)
                {
                    var fileInfo = new FileInfoData(filePath, ResPlatform.PC, ResFileType.PLATFORM_FILE);
                    ResTransferCompontent.Instance.CreateResource(fileInfo, resData.PreviewFile, resData, (ResourceInfoData resInfo) =>
                    {
                        if (resInfo.IsSuccess)
                        {
                            // The new resource ID becomes packageResID, so that a later
                            // SavePackage updates this resource.
                            packageResID = resInfo.ResourceID;
                            saveFinished(resInfo.ResourceID, true);
                        }
                        else
                        {
                            Logger.LogWarning(resInfo.ErrorMsg);
                            saveFinished(null, false);
                        }
                    }, false, "Org/nd/");
                }
                // The busy flag is cleared as soon as the upload has started, not when its result
                // arrives.
                isPackageDoing = false;
            }, progress =>
             {
                 if (progressUpdated != null)
                 {
                     progressUpdated.Invoke(progress);
                 }
             }, IsPackRes);
        }
        public void SavePackage(SavePackageAsEvent updateFinished, bool IsPackRes = false)
        {
            // An empty packageResID is only logged. The detail request below is still sent with
            // it.
            if (string.IsNullOrEmpty(packageResID))
            {
                Logger.Log("PackageResID is null");
            }
            ResTransferCompontent.Instance.GetResDetail(packageResID, delegate (ResourceInfoData resourceData)
             {
                 // If the detail request fails, updateFinished is never called.
                 if (resourceData.IsSuccess)
                 {
                     var residList = new List<string>();
                     foreach (var item in SceneManager.instance.Scenes)
                     {
                         item.RootSceneNode.CollectFirstLevelSceneNodeResID(ref residList);
                         item.RootSceneNode.CollectLuaDependResIDS(ref residList);
                     }
                     // The dependency list is rebuilt from the current scenes, in the same way as
                     // SavePackageAs, and replaces the one stored on the resource.
                     resourceData.SetDependResList(residList);
                     var cacheDir = ResFactory.Instance.GetCachePath(CachePath.Other);
                     var filePath = cacheDir + "/" + resourceData.title + ".3dpp";
                     List<FileInfoData> fileList = new List<FileInfoData>();
                     FileInfoData fileInfo = new FileInfoData(filePath, ResPlatform.PC, ResFileType.PLATFORM_FILE);
                     fileList.Add(fileInfo);

                     ScenesPacker packer = new ScenesPacker(filePath);
                     packer.Pack((bool isSuccess) =>
                     {
                         // The existing resource at packageResID is updated with the single packed
                         // file, whatever isSuccess the packer reported. Packing progress is
                         // ignored.
                         ResTransferCompontent.Instance.UpdateResource(packageResID, fileList, resourceData, delegate (ResourceInfoData result)
                         {
                             if (!result.IsSuccess)
                             {
                                 Logger.LogWarning(result.ErrorMsg);
                             }
                             // The result's ResourceID and success flag are passed on even when
                             // the update failed.
                             updateFinished(result.ResourceID, result.IsSuccess);
                         }, "Org/nd");
                     }, (float progress) =>
                     {
                     }, IsPackRes);
                 }
             });
        }

        /// <summary>
        /// Packs to the given path without checking the busy flag, but clears it on completion.
        /// </summary>
        public void SavePackageToLocalFile(string fileName, LoadSavePackageEvent saveFinished = null, PackageProgressEvent progressUpdated = null)
        {
            ScenesPacker packer = new ScenesPacker(fileName);
            packer.Pack((bool isSuccess) =>
            {
                isPackageDoing = false;
                if (saveFinished != null)
                {
                    saveFinished.Invoke(isSuccess);
                }
                if (PackageSavedEvent != null)
                {
                    PackageSavedEvent.Invoke(isSuccess);
                }
            }, (float progress) =>
            {
                if (progressUpdated != null)
                {
                    progressUpdated.Invoke(progress);
                }
                if (PackageProgressEvent != null)
                {
                    PackageProgressEvent.Invoke(progress);
                }
            }, true);
        }

        /// <summary>
        /// Packs only the given scenes. An empty list reports failure; a busy manager logs a
        /// warning and returns.
        /// </summary>
        public void SavePackageToLocalFile(string fileName, List<Scene> scenes, LoadSavePackageEvent saveFinished = null, PackageProgressEvent progressUpdated = null)
        {
            if (scenes.Count > 0)
            {
                if (isPackageDoing)
                {
                    Logger.LogWarning("Last Package Operation hasn't finished");
                    return;
                }
                // Set before packing starts, so that a second call made during packing hits the
                // guard above. The completion callback clears it.
                isPackageDoing = true;
                ScenesPacker packer = new ScenesPacker(fileName);
                packer.Pack((bool isSuccess) =>
                {
                    isPackageDoing = false;
                    if (saveFinished != null)
                    {
                        saveFinished.Invoke(isSuccess);
                    }
                    if (PackageSavedEvent != null)
                    {
                        PackageSavedEvent.Invoke(isSuccess);
                    }
                }, (float progress) =>
                {
                    if (progressUpdated != null)
                    {
                        progressUpdated.Invoke(progress);
                    }
                    if (PackageProgressEvent != null)
                    {
                        PackageProgressEvent.Invoke(progress);
                    }
                }, true, scenes);
            }
            else if (saveFinished != null)
            {
                saveFinished.Invoke(false);
            }
        }

        /// <summary>
        /// 根据游戏对象查找场景节点
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>SceneNodeDescriptor</returns>
        public SceneNodeDescriptor FindSceneNode(GameObject obj)
        {
            if (obj != null)
            {
                // SceneUtil resolves the node for the object, and the pool turns it into a
                // descriptor keyed by the node's hash code.
                var node = SceneUtil.FindSceneNode(obj);
                if (node == null)
                {
                    return null;
                }
                return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(node.GetHashCode());
            }
            return null;
        }

        /// <summary>
        /// 判断是否包含sceneID场景
        /// </summary>
        /// <param name="sceneID"></param>
        /// <returns>bool</returns>
        public bool IsContainScene(string sceneID)
        {
            // Guard needed because ContainsKey throws on a null key.
            if (sceneID == null)
            {
                return false;
            }
            return scenes.ContainsKey(sceneID);
        }

        /// <summary>
        /// 判断是否为sceneNode
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>bool</returns>
        public bool IsSceneNode(GameObject obj)
        {
            // obj must be non-null. The result depends only on the tag component, so the manager's
            // holder object also counts.
            return obj.GetComponent<SceneNodeTagComponent>() != null;
        }

        /// <summary>
        /// Created and deleted events carry the scene GUID. InternalCreateScene and DeleteScene
        /// raise them, while Clear and AddScene raise neither.
        /// </summary>
        public event CreateDeleteSceneEvent SceneCreatedEvent;
        public event CreateDeleteSceneEvent SceneDeletedEvent;
        public event LoadSavePackageEvent PackageLoadedEvent;
        public event LoadSavePackageEvent PackageSavedEvent;
        public event PackageProgressEvent PackageProgressEvent;

        /// <summary>
        /// 重置SceneManger
        /// </summary>
        public void Clear()
        {
            // Disposes every registered scene, then empties the registry. Preload scenes are not
            // touched, and no SceneDeletedEvent is raised.
            System.Collections.IDictionaryEnumerator enumerator = scenes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                (enumerator.Value as Scene)?.Dispose();
            }
            scenes.Clear();
            // Raises DefaultSceneChangedEvent if a default scene existed.
            DefaultScene = null;
        }

        internal void AddScene(string guid, Scene scene)
        {
            // Dictionary.Add throws on a duplicate GUID, unlike InternalCreateScene, which picks a
            // new one.
            scenes.Add(guid, scene);
        }

        private string lastLoadedUnitySceneNodeGUID;         //最近使用的一个GUID
        /// <summary>
        /// Set by SavePackageAs and by the scene-list SavePackageToLocalFile, which both refuse to
        /// start while it is true. Load and save completions clear it.
        /// </summary>
        private bool isPackageDoing;                         //打包或者解包是否在进行中
        //保存包的handle，用于0.6版本的保存
        private string packageResID;
        /// <summary>
        /// On a GUID clash a new GUID is used, so the returned scene's SceneID can differ from the
        /// one requested. Callers should read it from the scene. The default is set before
        /// SceneCreatedEvent fires.
        /// </summary>
        internal Scene InternalCreateScene(string guid, bool isDefaultScene = false)
        {
            if (scenes.ContainsKey(guid))
            {
                guid = Guid.NewGuid().ToString();
            }
            var newScene = new Scene(guid);
            scenes.Add(guid, newScene);
            Logger.Log(string.Format("SceneManager Create Scene : {0}", guid));
            if (isDefaultScene)
            {
                DefaultScene = newScene;
            }
            if (SceneCreatedEvent != null)
            {
                SceneCreatedEvent.Invoke(guid);
            }
            return newScene;
        }

        /// <summary>
        /// 预加载场景资源加载真正加载完成之后
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="isSuccess"></param>
        private void OnPreloadSceneFinished(Scene scene, bool isSuccess)
        {
            // The scene served only to pull its resources, so it is disposed as soon as loading
            // ends, whether or not it succeeded, and dropped from the preload table.
            scene.Dispose();
            preloadScenes.Remove(scene.SceneID);
        }
    }
}
