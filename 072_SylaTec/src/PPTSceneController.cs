/*
 * Manages scene loading and import through one lazily created controller that wraps
 * PPTSceneManager and re-raises its results as events. Initialize must run first: it records the
 * config and scenes paths, moves loose media out of the scene folders, loads the config, and wires
 * the private part-scene work queue. A full scene load goes through CreateScene, which turns off
 * camera occlusion culling for the duration and strips colliders from the result. Part scenes go
 * through the queue and are reported only if their guid belongs to the current default scene.
 * Scene info can be zipped into the resource cache, recorded as a named scene node, and later
 * re-imported from that node's build parameter.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using GalroRo;
using ND3DPPTCommon;
using PriviZo.PPTSceneModule;
using SceneMgr;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SylaTec
{
    public class PPTSceneController
    {
        private static readonly object Locker = new object();
        private const string SceneInfoFlag = "SceneInfo";

        /// <summary>
        /// Created on first access to Instance; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        private static PPTSceneController _instance;
        public static PPTSceneController Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PPTSceneController();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Camera occlusion-culling value saved when a scene load starts and put back when it
        /// completes; CreateScene's two callbacks share it.
        /// </summary>
        private bool _recordUseOcclusionCulling = false;

        /// <summary>
        /// Arguments are the scene data, whether it is the default scene, and a flag that is true
        /// when raised from the config load in Initialize and false when raised from
        /// ImportSceneInfo.
        /// </summary>
        private readonly WeakAction<ItemSceneData, bool,bool> _onLoadSceneInfo = new WeakAction<ItemSceneData, bool,bool>();
        public event Action<ItemSceneData,bool,bool> OnLoadSceneInfo
        {
            add { _onLoadSceneInfo.Add(value); }
            remove { _onLoadSceneInfo.Remove(value); }
        }

        private readonly WeakAction<string> _onSceneLoadStart = new WeakAction<string>();
        public event Action<string> OnSceneLoadStart
        {
            add { _onSceneLoadStart.Add(value); }
            remove { _onSceneLoadStart.Remove(value); }
        }
        private readonly WeakAction<string, bool> _onSceneLoadCompleted = new WeakAction<string, bool>();
        public event Action<string, bool> OnSceneLoadCompleted
        {
            add { _onSceneLoadCompleted.Add(value); }
            remove { _onSceneLoadCompleted.Remove(value); }
        }
        private readonly WeakAction<string, string> _onPartSceneLoadStart = new WeakAction<string, string>();
        public event Action<string, string> OnPartSceneLoadStart
        {
            add { _onPartSceneLoadStart.Add(value); }
            remove { _onPartSceneLoadStart.Remove(value); }
        }
        private readonly WeakAction<string, string, bool> _onPartSceneLoadCompleted = new WeakAction<string, string, bool>();
        public event Action<string, string, bool> OnPartSceneLoadCompleted
        {
            add { _onPartSceneLoadCompleted.Add(value); }
            remove { _onPartSceneLoadCompleted.Remove(value); }
        }
        private readonly WeakAction<string> _onSceneLoadCancel = new WeakAction<string>();
        public event Action<string> OnSceneLoadCancel
        {
            add { _onSceneLoadCancel.Add(value); }
            remove { _onSceneLoadCancel.Remove(value); }
        }
        private readonly WeakAction<float> _onSceneLoadProgress = new WeakAction<float>();
        public event Action<float> OnSceneLoadProgress
        {
            add { _onSceneLoadProgress.Add(value); }
            remove { _onSceneLoadProgress.Remove(value); }
        }

        private readonly WeakAction<string> _onSaveSceneInfoStart = new WeakAction<string>();
        public event Action<string> OnSaveSceneInfoStart
        {
            add { _onSaveSceneInfoStart.Add(value); }
            remove { _onSaveSceneInfoStart.Remove(value); }
        }
        private readonly WeakAction<string> _onSaveSceneInfoComplete = new WeakAction<string>();
        public event Action<string> OnSaveSceneInfoComplete
        {
            add { _onSaveSceneInfoComplete.Add(value); }
            remove { _onSaveSceneInfoComplete.Remove(value); }
        }
        /// <summary>
        /// Raised by ImportSceneInfo with the scene id and the paths of non-JSON files left in the
        /// scene folder, and only when that list is not empty.
        /// </summary>
        private readonly WeakAction<string, List<string>> _onParseSceneInfo = new WeakAction<string, List<string>>();
        public event Action<string, List<string>> OnParseSceneInfo
        {
            add { _onParseSceneInfo.Add(value); }
            remove { _onParseSceneInfo.Remove(value); }
        }

        /// <summary>
        /// Serialises part-scene loads; its start and completion events are forwarded by the two
        /// handlers below once Initialize has subscribed them.
        /// </summary>
        private readonly PartSceneLoadWorkQueue _partSceneLoadWorkQueue = new PartSceneLoadWorkQueue();


        private PPTSceneController()
        {
        }

        public string ScenesPath { get; private set; }
        public string ConfigPath { get; private set; }
        /// <summary>
        /// The callback is invoked even when setup throws, because that exception is caught and
        /// only logged, so callers cannot assume the config was loaded.
        /// </summary>
        public void Initialize(string configPath, string scenesPath,Action callback)
        {
            ConfigPath = configPath;
            ScenesPath = scenesPath;


            _partSceneLoadWorkQueue.OnWorkStart += PartSceneLoadWorkQueue_OnWorkStart;
            _partSceneLoadWorkQueue.OnWorkCompleted += PartSceneLoadWorkQueue_OnWorkCompleted;
            try
            {
                // MoveOldRes runs before the manager loads the config and reads ScenesPath, so the
                // paths must be assigned first; an exception from it, such as a missing scenes
                // folder, skips the config load as well.
                MoveOldRes();
                PPTSceneManager.Instance.Initialize();
                PPTSceneManager.Instance.LoadConfig(configPath, scenesPath, itemScene =>
            {
                if (itemScene != null)
                {
                    // isDefault is decided by reference equality with the manager's current
                    // default scene.
                    bool isDefault = itemScene == PPTSceneManager.Instance.DefaultScene;
                    _onLoadSceneInfo.Invoke(itemScene.ItemSceneData, isDefault,true);
                }
            });
            }catch(Exception e)
            {
                LogHelper.Log("## Uni Output ## cls:PPTSceneController func:Initialize info: pptScenePlugin Init Exception "+e.StackTrace);
            }
        

            // An exception thrown by the callback is logged, not passed on to the caller.
            if (callback != null)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Part events are forwarded only for guids listed in the current default scene's
        /// PartGuids, so a work item for a guid outside that list raises nothing here.
        /// </summary>
        private void PartSceneLoadWorkQueue_OnWorkStart(string guid)
        {
            var defaultScene = PPTSceneManager.Instance.DefaultScene;
            if (defaultScene?.ItemSceneData?.PartGuids != null && defaultScene.ItemSceneData.PartGuids.Contains(guid))
            {
                _onPartSceneLoadStart.Invoke(defaultScene.ItemSceneData?.Id, guid);
            }
        }
        private void PartSceneLoadWorkQueue_OnWorkCompleted(string guid, bool success)
        {
            var defaultScene = PPTSceneManager.Instance.DefaultScene;
            if (defaultScene?.ItemSceneData?.PartGuids != null && defaultScene.ItemSceneData.PartGuids.Contains(guid))
            {
                // PartSceneLoadWork only reports success when PartSceneGObjDict held the guid, so
                // the dictionary lookup here is expected to find it.
                if (success)
                {
                    var obj = defaultScene.PartSceneGObjDict[guid];
                    DestroyCollider(obj);
                    // Same collider removal and layer change that CreateScene applies to a whole
                    // scene object.
                    LayerUtility.ChangeLayer(obj?.transform, 0, 12);
                }
                _onPartSceneLoadCompleted.Invoke(defaultScene.ItemSceneData?.Id, guid,success);
            }
        }



        /// <summary>
        /// Moves .mp4, .png, .jpg and .jpeg files from each direct subfolder of ScenesPath into a
        /// shared SceneRes folder and logs how long this took.
        /// </summary>
        private void MoveOldRes()
        {
            var startTime = Time.realtimeSinceStartup;

            // SceneRes sits beside the scenes folder: a ScenesPath of D:/data/Scenes gives
            // D:/data/SceneRes.
            var todir = Path.Combine(Directory.GetParent(ScenesPath).FullName, "SceneRes");
            //检查所有文件
            if (!Directory.Exists(todir))
            {
                try
                {
                    Directory.CreateDirectory(todir);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }

            // Only the top level of each subfolder is scanned; deeper folders are not visited.
            var allDirPaths = Directory.GetDirectories(ScenesPath);

            foreach (var item in allDirPaths)
            {
                if (Directory.Exists(item))
                {
                    var allFilePaths = Directory.GetFiles(item);
                    foreach (var newpath in allFilePaths)
                    {
                        // EndsWith is case-sensitive here, so a file named intro.PNG is left where
                        // it is.
                        if(newpath.EndsWith(".mp4")|| newpath.EndsWith(".png")|| newpath.EndsWith(".jpg")|| newpath.EndsWith(".jpeg")) {
                            try
                            {
                                // The destination name drops the extension: Scenes/a/intro.mp4
                                // becomes SceneRes/intro.
                                var destFilePath =Path.Combine(todir, Path.GetFileNameWithoutExtension(newpath));
          
                                // When a file of that name is already in SceneRes, the source copy
                                // is deleted rather than moved. A failure on one file is logged
                                // and the loop goes on with the rest.
                                if (!File.Exists(destFilePath))
                                {
                                    File.Move(newpath, destFilePath);
                                }
                                else
                                {
                                    File.Delete(newpath);
                                }
                               
                            }
                            catch (Exception e)
                            {
                                LogHelper.LogError(e);
                            }
                        }
                    }
                }
            }

            LogHelper.Log(GetType().Name, "MoveOldRes", realtimeSinceStartup: Time.realtimeSinceStartup - startTime);
        }

        /// <summary>
        /// Undoes Initialize in reverse order: unsubscribes the queue handlers, releases the queue,
        /// cleans temporary scene files under ScenesPath, then releases the manager.
        /// </summary>
        public void Release()
        {
            _partSceneLoadWorkQueue.OnWorkStart -= PartSceneLoadWorkQueue_OnWorkStart;
            _partSceneLoadWorkQueue.OnWorkCompleted -= PartSceneLoadWorkQueue_OnWorkCompleted;
            _partSceneLoadWorkQueue.Release();
            PPTSceneManager.Instance.CleanTempSceneFile(ScenesPath);
            PPTSceneManager.Instance.Release();
        }


        public void AddItemScene(string scenePath)
        {
            PPTSceneManager.Instance.AddItemScene(scenePath);
        }

        /// <summary>
        /// An unknown data id leaves scene null, and CreateScene then does nothing.
        /// </summary>
        public void LoadSceneByDataId(string dataId)
        {
            var scene = PPTSceneManager.Instance.GetSceneByDataId(dataId);
            CreateScene(scene);
        }

        public void CancelLoadingScene()
        {
            // The cancel event carries the id of the scene that was default before cancelling.
            _onSceneLoadCancel.Invoke(GetDefaultSceneDataId());

            bool success = PPTSceneManager.Instance.CancelLoadingScene();
            // The id is read again after cancelling, because cancelling can change the default
            // scene. The start and completed pair that follows gives listeners a closed load cycle
            // with the result of the cancel.
            var dataId = GetDefaultSceneDataId();
            _onSceneLoadStart.Invoke(dataId);
            _onSceneLoadCompleted.Invoke(dataId, success);
        }

        /// <summary>
        /// True only while the first LightMap child of the default scene's root is loading; any
        /// missing link in the chain gives false.
        /// </summary>
        public bool IsSceneLoading => SceneManager.Instance.GetScene(GetDefaultSceneID())?.Root?.Children?.Find(node => node.Type == SceneNodeType.LightMap)?.IsLoading ?? false;


        public bool IsFirstScene()
        {
            // True when a default scene exists and no previous scene has been recorded.
            return PPTSceneManager.Instance.PreScene == null && PPTSceneManager.Instance.DefaultScene != null;
        }

        private void CreateScene(ItemScene item)
        {
            // A null scene, missing data or empty id skips the load, and no events are raised.
            var id = item?.ItemSceneData?.Id;
            if (!string.IsNullOrEmpty(id))
            {
                var timeSpan = Time.realtimeSinceStartup;
                PPTSceneManager.Instance.LoadScene(id, itemScene =>
                {
                    // Occlusion culling is turned off for the duration of the load; its prior
                    // value is kept in _recordUseOcclusionCulling.
                    if (CameraManager.MainCamera != null)
                    {
                        _recordUseOcclusionCulling = CameraManager.MainCamera.useOcclusionCulling;
                        CameraManager.MainCamera.useOcclusionCulling = false;   
                    }

                    _onSceneLoadStart?.Invoke(itemScene?.ItemSceneData?.Id);
                    // The part queue is released at the start of every full scene load, so queued
                    // part work belongs to the scene being loaded.
                    _partSceneLoadWorkQueue.Release();
       
                }, (itemScene, success) =>
                {
                    LogHelper.Log(GetType().Name, "CreateScene",realtimeSinceStartup: Time.realtimeSinceStartup - timeSpan, message: $"loaded success:{success} id:{id} name:{itemScene?.ItemSceneData?.Name}");
                    if (CameraManager.MainCamera != null)
                    {
                        // The value saved at load start is what remains set.
                        CameraManager.MainCamera.useOcclusionCulling = true;
                        CameraManager.MainCamera.useOcclusionCulling = _recordUseOcclusionCulling;
                    }
                    // The config is saved only on success, so a failed load does not change the
                    // stored configuration.
                    if (success) {
                        PPTSceneManager.Instance.SaveConfig(ConfigPath);
                    }

                    // Colliders are removed and the layer changed whenever a scene object exists,
                    // even when success is false.
                    if (itemScene?.ItemSceneGObj != null)
                    {
                        DestroyCollider(itemScene.ItemSceneGObj);
                        LayerUtility.ChangeLayer(itemScene.ItemSceneGObj.transform, 0, 12);
                    }

                    _onSceneLoadCompleted?.Invoke(itemScene?.ItemSceneData?.Id,success);

                }, progress =>
                {
                    _onSceneLoadProgress?.Invoke(progress);
                });
            }
        }

        /// <summary>
        /// One queued part-scene load; the Guid assigned in CreateWork names the part, and Success
        /// holds the outcome.
        /// </summary>
        private class PartSceneLoadWork : Work
        {
            public bool Success;

            public override void Do()
            {
                base.Do();
                var defaultScene = PPTSceneManager.Instance.DefaultScene;
                var sceneData = defaultScene?.ItemSceneData;
                // The default scene is read when the work runs, not when it is queued. A guid not
                // in its PartGuids starts no load and reaches no Complete call from here.
                if (sceneData?.PartGuids != null && sceneData.PartGuids.Contains(Guid))
                {
                    var timeSpan = Time.realtimeSinceStartup;
                    PPTSceneManager.Instance.LoadPartScene(sceneData.Id, Guid, null, (itemScene, success) =>
                    {
                        LogHelper.Log(message:$"loaded success:{success} id:{sceneData.Id} name:{itemScene?.ItemSceneData?.Name} partid:{this.Guid}", 
                            className: GetType().Name, funcName: "Do",
                            realtimeSinceStartup: Time.realtimeSinceStartup - timeSpan);
                        // Success needs the load callback's flag, a returned scene, and the part
                        // object under the guid in PartSceneGObjDict. It is set before Complete so
                        // that the result seen by DoResult is final.
                        Success = success && itemScene != null && itemScene.PartSceneGObjDict.ContainsKey(Guid);
                        Complete();
                    });
                }
            }

       
        }
        /// <summary>
        /// Adds start and completion events to WorkQueue, keyed by part guid.
        /// </summary>
        private class PartSceneLoadWorkQueue : WorkQueue
        {
            public event Action<string> OnWorkStart;
            public event Action<string,bool> OnWorkCompleted;

            public void CreateWork(string guid)
            {
                AddWork(new PartSceneLoadWork()
                {
                    Guid = guid
                });
            }

            /// <summary>
            /// Calls the base first, then raises OnWorkStart with the guid.
            /// </summary>
            protected override void DoWork(string guid)
            {
                base.DoWork(guid);
                OnWorkStart?.Invoke(guid);
            }

            /// <summary>
            /// Only PartSceneLoadWork items are reported, with their guid and Success value.
            /// </summary>
            protected override void DoResult(Work work)
            {
                base.DoResult(work);
                if (work is PartSceneLoadWork workSuccess)
                {
                    OnWorkCompleted?.Invoke(workSuccess.Guid,workSuccess.Success);
                }
            }
        }
        /// <summary>
        /// Queues a load for guid; which scene it belongs to is decided from the default scene when
        /// the work runs.
        /// </summary>
        public void LoadPartScenes(string dataId, string guid)
        {
            _partSceneLoadWorkQueue.CreateWork(guid);
        }

        /// <summary>
        /// Destroys every collider on obj and its children; a null obj is ignored.
        /// </summary>
        private void DestroyCollider(GameObject obj)
        {
            if (obj != null)
            {
                var colliders = obj.GetComponentsInChildren<Collider>();
                foreach (var collider in colliders)
                {
                    UnityEngine.Object.Destroy(collider);
                }
            }
        }

        //获取默认场景ID
        public string GetDefaultSceneID()
        {
            // Returns an empty string rather than null when there is no default scene.
            return PPTSceneManager.Instance.DefaultScene?.SceneID ?? string.Empty;
        }

        //获取默认场景数据ID
        public string GetDefaultSceneDataId()
        {
            return PPTSceneManager.Instance.DefaultScene?.ItemSceneData?.Id ?? string.Empty;
        }

        public string GetDefaultSceneDataName()
        {
            return PPTSceneManager.Instance.DefaultScene?.ItemSceneData?.Name ?? string.Empty;
        }
        public string GetDefaultSceneDataGuid()
        {
            return PPTSceneManager.Instance.DefaultScene?.ItemSceneData?.Guid ?? string.Empty;
        }


        //获取默认场景游戏对象
        public GameObject GetDefaultSceneGObj()
        {
            return PPTSceneManager.Instance.DefaultScene?.ItemSceneGObj;
        }

        //更新场景数据文件
        public void UpdateItemSceneData(string id, string path)
        {
            var item = PPTSceneManager.Instance.GetSceneByDataId(id);
            // An unknown id leaves item null, and nothing is parsed.
            item?.Parse(path);
        }

        //保存场景信息到压缩文件
        public void SaveSceneInfoToFile()
        {
            // On any other platform this returns at once and raises no events.
            if (!PlatformUtility.IsWindows) return;
            var itemScene = PPTSceneManager.Instance.DefaultScene;

            if (itemScene != null)
            {
                var id = itemScene.ItemSceneData.Id;
                var sourcePath = Path.Combine(ScenesPath, id);
                // The zip is named after the scene data id inside the PPT-scene cache folder, e.g.
                // an id of s1 gives a cache path ending in s1.zip.
                var targetPath = Path.Combine(GarreLor.ResFactory.Instance.GetCachePath(GarreLor.CachePath.PPTSCENE), id) + ".zip";
                // An existing zip is reused as is, and OnSaveSceneInfoStart is raised only when a
                // new zip is built.
                if (!File.Exists(targetPath))
                {
                    _onSaveSceneInfoStart.Invoke(id);
                    FastZip zip = new FastZip();
                    // Top-level files only (recurse is false); the filter regex matches names that
                    // do not end in ".meta", so .meta files are left out.
                    zip.CreateZip(targetPath, sourcePath, false, @"(?<!\.meta)$");
                }
                // On success the cache returns entries whose keys become the build parameter of
                // the SceneInfo node that marks the scene; errors end silently without the
                // completion event.
                GarreLor.ResFactory.Instance.SaveLocalResourceToCache(targetPath, (dicFiles, errMsg) =>
                {
                    if (string.IsNullOrEmpty(errMsg))
                    {
                        var scene = SceneManager.Instance.GetScene(itemScene.SceneID);
                        if (scene != null)
                        {
                            // Finds the existing marker node by its object name SceneInfo.
                            var sceneTempNode = scene.Root.SceneNodes.Find(descriptor => SceneInfoFlag.Equals(descriptor?.RealObject?.name));
                            foreach (var dicFile in dicFiles)
                            {
                                // A marker that points at a different cache key is deleted and
                                // replaced; a marker with the same key is kept, and no new node is
                                // created.
                                if (sceneTempNode != null && !dicFile.Key.Equals(sceneTempNode.BuildParam))
                                {
                                    scene.DeleteSceneNode(sceneTempNode.RealObject);
                                }

                                if (sceneTempNode == null || !dicFile.Key.Equals(sceneTempNode.BuildParam))
                                {
                                    scene.CreateSceneNode(dicFile.Key, SceneNodeType.LightMap, (node, success) =>
                                    {
                                        if (success)
                                        {
                                            node.RealObject.name = SceneInfoFlag;
                                        }
                                    });
                                }
                            }
                        }

                        // Raised on any successful cache save, even when the scene lookup found
                        // nothing.
                        _onSaveSceneInfoComplete.Invoke(itemScene.ItemSceneData.Id);
                    }

                });
            }
        }

        //读取场景信息
        public void LoadSceneFromArgs(LoadSceneEventArgs arg)
        {
            if (arg != null)
            {
                var scene = SceneManager.Instance.GetScene(arg.SceneID);
                // A child named SceneInfo marks a scene saved by SaveSceneInfoToFile; its
                // BuildParam is the cache resource id to import.
                var sceneitem = scene != null?scene.Root.Children.Find(node =>SceneInfoFlag == node.RealObject?.name):null ;
            
                if (sceneitem != null)
                {
                    ImportSceneInfo(sceneitem.BuildParam);
                }
                else
                {
                    LogHelper.Log($"{GetType()} LoadSceneFromArgs 兼容旧版本加载场景");
                    // Without the marker, the argument's BuildParam is treated as a scene data
                    // guid and that scene is loaded directly.
                    var scene2 = PPTSceneManager.Instance.GetSceneByDataGuid(arg.BuildParam);
                    CreateScene(scene2);
                }
            }
        }
        //导入场景信息，两种处理方法：
        //一种是新建一个场景，添加到场景列表的最后一个，场景的GUID和原来的不一样，原来的场景配置不需要更改，不会影响用户自己创建的场景
        //第二种是替换已有的项，将ItemScene的ItemSceneData进行修改，这里的场景配置需要更改，如果自己做了场景修改，将丢失掉场景修改的内容
        //目前实现方法是第二种
        public void ImportSceneInfo(string buildParam)
        {
            LogHelper.Log($"{GetType()} ImportSceneInfo {buildParam}");
            // The build parameter is a cache resource id; when no file exists at its path, the
            // import does nothing.
            var zipPath = GarreLor.ResFactory.Instance.GetFilePathByResourceId(buildParam);
            if (File.Exists(zipPath))
            {
                var id = buildParam;
                string extractPath = Path.Combine(ScenesPath, id);
                // The id comes from outside, so the extraction folder must resolve strictly inside
                // ScenesPath before anything is written.
                if (!IsInsideScenesPath(extractPath))
                {
                    LogHelper.Log($"{GetType()} ImportSceneInfo invalid scene path {buildParam}");
                    return;
                }
                FastZip zip = new FastZip();
                zip.ExtractZip(zipPath, extractPath, string.Empty);
                var newScene = PPTSceneManager.Instance.ParseSceneInfo(extractPath);

                ItemScene item;
                // After parsing, an Id equal to the build parameter marks the legacy case. The Id
                // is then replaced by the Guid, and any existing scene is found by guid rather
                // than by id.
                if(newScene.ItemSceneData.Id == id)//场景是老版本读取过来的，老版本场景系统没有ID这个参数
                {
                    newScene.ItemSceneData.Id = newScene.ItemSceneData.Guid;//兼容老版本的原因，前端还是会发老版本场景系统IDbuildParam 过来
                    item = PPTSceneManager.Instance.GetSceneByDataGuid(newScene.ItemSceneData.Guid);
                }
                else
                {
                    item = PPTSceneManager.Instance.GetSceneByDataId(newScene.ItemSceneData.Id);
                }

                string dirPath;
                // No matching scene: the parsed scene is added as new and its folder renamed to
                // its own id, after the same containment check on that id.
                if (item == null)
                {
                    id = newScene.ItemSceneData.Id;
                    dirPath = Path.Combine(ScenesPath, newScene.ItemSceneData.Id);
                    if (!IsInsideScenesPath(dirPath))
                    {
                        LogHelper.Log($"{GetType()} ImportSceneInfo invalid scene id {id}");
                        try
                        {
                            Directory.Delete(extractPath, true);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }
                        return;
                    }
                    PPTSceneManager.Instance.AddItemScene(newScene);
                    // The folder is moved only when the id differs from the build parameter; a
                    // failed move is logged, and Save still writes to dirPath.
                    if(extractPath != dirPath)
                    {
                        try
                        {
                            Directory.Move(extractPath, dirPath);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }
                    }
                    newScene.Save(dirPath);

                    // Raised with isDefault true and the config-load flag false, because this
                    // comes from an import.
                    _onLoadSceneInfo.Invoke(newScene.ItemSceneData, true,false);
                }
                else
                {
                    id = item.ItemSceneData.Id;
                    dirPath = Path.Combine(ScenesPath, item.ItemSceneData.Id);
                    try
                    {
                        // Existing scene: the extracted files are copied over its folder, the
                        // extraction folder is removed, and the existing item is saved there. The
                        // item keeps its own id and folder.
                        if (dirPath != extractPath)
                        {
                            FileHelper.CopyDirectory(extractPath, dirPath);
                        }
                        Directory.Delete(extractPath,true);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                    item.Save(dirPath);

                    _onLoadSceneInfo.Invoke(item.ItemSceneData, true,false);
                }

                //发送加载视频图片的通知
                var files = Directory.GetFiles(dirPath);
                // The filter checks the full path for ".json" and the file name for the id. With
                // id s1, the files s1.json and s1_cover.png are skipped and intro.mp4 is reported.
                var fileList = files.Where(name => !name.Contains(".json") && !Path.GetFileName(name).Contains(id)).ToList();
                if (fileList.Count > 0)
                {
                    _onParseSceneInfo?.Invoke(id, fileList);
                }
        
            }
        }

        private bool IsInsideScenesPath(string path)
        {
            // Both paths are made absolute, and the base gets exactly one trailing separator.
            // ScenesPath C:\s gives the base C:\s\, and an empty ScenesPath gives the current
            // directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(ScenesPath) ? "." : ScenesPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // With a base of C:\s\, C:\s\abc passes, C:\s\..\x resolves to C:\x and fails, and
            // C:\s itself fails the length check; the comparison ignores case.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
        }
    }
}
