/*
 * Wraps the default scene of the SceneMgr library in a lazily created singleton that exposes the
 * older single-scene API, with its own delegates, events and the local SceneNodeType enum. The
 * constructor listens for default-scene changes, and each change moves this wrapper's handlers
 * from the previous scene to the new one, so that scene's load, unload, node and hierarchy events
 * come back out as this class's events. Most public methods forward to the current `scene` field
 * and convert results through SceneNodeTypeConverter and SceneNodeDescriptor.ToSelf. Save and
 * SaveNew keep the caller's callback in a field until a self-removing handler reports completion.
 * The lookups walk nested SceneDescriptor nodes recursively or breadth-first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Scene;

using System.Collections;
using ResTransfer;

namespace Scene
{
    /// <summary>
    /// The methods that dereference `scene` directly need a default scene to exist at call time, or
    /// they throw NullReferenceException; only some of them check for null first.
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Holds whatever SceneMgr.SceneManager.Instance.DefaultScene was at the last change
        /// notification; OnDefaultSceneChagned replaces it and moves the event handlers with it.
        /// </summary>
        private SceneMgr.Scene scene;
        /// <summary>
        /// OnDefaultSceneChagned reassigns this from scene.Root before detaching and again before
        /// attaching, so afterwards it refers to the current scene's root, or to the old root if
        /// the new default scene is null.
        /// </summary>
        private SceneMgr.SceneDescriptor sceneDescriptor;
        /// <summary>
        /// Path of the most recent LoadPackageFromLocalFile or SavePackageToLocalFile call; the
        /// completion lambdas of both methods report the value of this field.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Kept between Save and OnSaveFinished; a second Save call replaces it, so only the latest
        /// callback is reported.
        /// </summary>
        private SaveFinished saveFinishedCallback;
        /// <summary>
        /// Same role for SaveNew and OnSaveNewFinished.
        /// </summary>
        private SaveFinished saveNewFinishedCallback;

        /// <summary>
        /// Shared lock object for the double-checked creation in Instance.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// volatile so a thread that reads a non-null value outside the lock sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile SceneManager instance = null;

        /// <summary>
        /// Every call this class makes to LoadFinished and SaveFinished passes only the id and the
        /// success flag, so `error` always arrives as its default "".
        /// </summary>
        public delegate void LoadFinished(string resID, bool bSuccess, string error = "");
        /// <summary>
        /// Also used as the progress parameter type of SavePackageToLocalFile.
        /// </summary>
        public delegate void LoadProgress(float progress);
        public delegate void SaveFinished(string resID, bool bSuccess, string error = "");

        /// <summary>
        /// These handler types carry GameObjects and the local SceneNodeType, not SceneMgr
        /// descriptors, so subscribers never see SceneMgr node objects.
        /// </summary>
        public delegate void LoadSceneNodeFinishedEventHandle(GameObject go, string guid, SceneNodeType type);
        public delegate void Load3dpFinishedEventHandle(string guid);
        public delegate void Unload3dpFinishedEventHandle();
        /// <summary>
        /// The argument order is child first; both HierarchyChanged overloads receive parent first
        /// and swap the order when they raise the event.
        /// </summary>
        public delegate void HierarchyChangedEventHandle(GameObject child, GameObject parent);
        public delegate void PlayCameraChangedEventHandle(GameObject playCamera);
        public delegate void SceneNodeDeletedEventHandle(string guid);

        /// <summary>
        /// 场景节点加载完成
        /// </summary>
        public event LoadSceneNodeFinishedEventHandle LoadSceneNodeFinishedEvent;
        /// <summary>
        /// 加载场景完成
        /// </summary>
        public event Load3dpFinishedEventHandle Load3dpFinishedEvent;
        /// <summary>
        /// 卸载场景完成
        /// </summary>
        public event Unload3dpFinishedEventHandle Unload3dpFinishedEvent;
        /// <summary>
        /// 节点层级关系发生变化
        /// </summary>
        public event HierarchyChangedEventHandle HierarchyChangedEvent;
        /// <summary>
        /// 播放相机发生改变
        /// </summary>
        public event PlayCameraChangedEventHandle PlayCameraChangedEvent;
        /// <summary>
        /// 场景节点销毁
        /// </summary>
        public event SceneNodeDeletedEventHandle SceneNodeDeletedEvent;


        public static SceneManager Instance
        {
            get
            {
                // The unlocked check lets every call after the first skip the lock.
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Checked again inside the lock because two threads can both pass the
                        // first check; only the first to enter creates the instance.
                        if (instance == null)
                        {
                            instance = new SceneManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Reads the ResID of the current default scene; throws NullReferenceException while there
        /// is none.
        /// </summary>
        public string SceneID
        {
            get
            {
                return scene.ResID;
            }
        }

        /// <summary>
        /// Private so creation goes only through Instance.
        /// </summary>
        private SceneManager()
        {
            // Subscribes before the direct call so that a change raised after construction is also
            // seen.
            SceneMgr.SceneManager.Instance.DefaultSceneChangedEvent += OnDefaultSceneChagned;
            // The direct call picks up the default scene that already exists; because `scene` is
            // still null here, the handler only attaches and skips the detach step.
            OnDefaultSceneChagned();
        }
        #region internal方法

        /// <summary>
        /// 卸载场景完毕
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="issuccess"></param>
        void OnUnloadSceneFinished(SceneMgr.Scene scene, bool issuccess)
        {
            // Each forwarding handler checks its event for null because raising an event with no
            // subscribers would throw NullReferenceException.
            if (Unload3dpFinishedEvent != null)
            {
                Unload3dpFinishedEvent();
            }
        }
        /// <summary>
        /// 加载场景完毕
        /// </summary>
        /// <param name="scene"></param>
        /// <param name="issuccess"></param>
        void OnLoadSceneFinished(SceneMgr.Scene scene, bool issuccess)
        {
            // The success flag is not forwarded; subscribers get only the scene's ResID.
            if (Load3dpFinishedEvent != null)
            {
                Load3dpFinishedEvent(scene.ResID);
            }
        }
        /// <summary>
        /// 场景节点销毁了
        /// </summary>
        /// <param name="guid"></param>
        void OnSceneNodeDeleted(string guid)
        {
            if (SceneNodeDeletedEvent != null)
            {
                SceneNodeDeletedEvent(guid);
            }
        }
        /// <summary>
        /// 场景节点加载完毕
        /// </summary>
        /// <param name="scenenode"></param>
        /// <param name="issuccess"></param>
        void OnLoadSceneNodeFinished(SceneMgr.SceneNodeDescriptor scenenode, bool issuccess)
        {
            if (LoadSceneNodeFinishedEvent != null)
            {
                // The node type is mapped to the local enum, so for example a Copy3DP node reaches
                // subscribers as SceneNodeType._3DP.
                LoadSceneNodeFinishedEvent(scenenode.RealObject, scenenode.Guid, SceneNodeTypeConverter.New2Old(scenenode.Type));
            }
        }
        /// <summary>
        /// 默认场景发生改变
        /// </summary>
        void OnDefaultSceneChagned()
        {
            // Detaches from the previous scene first; otherwise a scene that stopped being the
            // default would keep raising this wrapper's events alongside the new one.
            if (scene != null)
            {
                sceneDescriptor = scene.Root;
                //除功能性节点场景节点加载完成的消息
                sceneDescriptor.SceneNodeLoadFinishedEvent -= OnLoadSceneNodeFinished;
                //场景节点销毁的消息
                sceneDescriptor.SceneNodeDeleteEvent -= OnSceneNodeDeleted;
                sceneDescriptor.ChildMountedEvent -= HierarchyChanged;
                scene.LoadSceneFinishedEvent -= OnLoadSceneFinished;
                scene.UnloadSceneFinishedEvent -= OnUnloadSceneFinished;
            }

            // May be null, in which case nothing is attached and the methods that use `scene`
            // without a check throw until a default scene exists.
            scene = SceneMgr.SceneManager.Instance.DefaultScene;

            if (scene != null)
            {
                // The attach list mirrors the detach list above; a handler added here but not
                // removed there would keep firing after later scene changes.
                sceneDescriptor = scene.Root;
                //除功能性节点场景节点加载完成的消息
                sceneDescriptor.SceneNodeLoadFinishedEvent += OnLoadSceneNodeFinished;
                //场景节点销毁的消息
                sceneDescriptor.SceneNodeDeleteEvent += OnSceneNodeDeleted;
                sceneDescriptor.ChildMountedEvent += HierarchyChanged;
                scene.LoadSceneFinishedEvent += OnLoadSceneFinished;
                scene.UnloadSceneFinishedEvent += OnUnloadSceneFinished;
            }
        }
        #endregion

        #region public方法
        /// <summary>
        /// 从本地文件加载场景，可是其他类型文件，此处用在即使预览
        /// </summary>
        /// <param name="file"></param>
        /// <param name="loadFinished"></param>
        public void LoadPackageFromLocalFile(string file, LoadFinished loadFinished, LoadProgress loadProgress = null, bool IsReset = true)
        {
            // Saved in the field that the completion lambda reads.
            fileName = file;

            // The list of loaded scenes is dropped; callers learn only the path and whether
            // loading succeeded.
            SceneMgr.SceneManager.Instance.LoadPackageFromLocalFile(file, (bool isSuccess, List<SceneMgr.Scene> scenes) =>
            {
                if (loadFinished != null)
                {
                    loadFinished(fileName, isSuccess);
                }
            }, (float progress) =>
            {
                if (loadProgress != null)
                    loadProgress(progress);
            }, IsReset);
        }

        /// <summary>
        /// 保存场景文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="saveFinished"></param>
        public void SavePackageToLocalFile(string file, SaveFinished saveFinished, LoadProgress loadProgress = null)
        {
            fileName = file;

            // Same pattern as loading: the path is kept in fileName and the progress callback is
            // optional.
            SceneMgr.SceneManager.Instance.SavePackageToLocalFile(file, (bool isSuccess) =>
            {
                if (saveFinished != null)
                {
                    saveFinished(fileName, isSuccess);
                }
            },
                (float progress) =>
                {
                    if (loadProgress != null)
                        loadProgress(progress);
                });
        }

        /// <summary>
        /// 获取当前工程的所有依赖资源
        /// </summary>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.ExportResourceIDs()")]
        public List<string> ExportResourceIDs()
        {
            return new List<string>();
        }

        /// <summary>
        /// 新建场景
        /// </summary>
        [Obsolete("此方法已更新为多文档调用: SceneManager.Instance.CreateScene()")]
        public void New()
        {
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="resID"></param>
        /// <param name="delegateLoadFinished"></param>
        /// <param name="delegateLoadProgress"></param>
        /// <param name="mode"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.Load()")]
        public void Load(string resID, LoadFinished delegateLoadFinished, LoadProgress delegateLoadProgress = null, SceneMgr.LoadMode mode = SceneMgr.LoadMode.Default)
        {
            // Inside the lambdas `scene` is the lambda parameter, not the field, so progress is
            // read from the root of the scene that reports it.
            scene.Load(resID, mode, (SceneMgr.Scene scene, bool isSuccess) =>
            {
                if (delegateLoadFinished != null)
                {
                    // The callback receives the resID argument that was passed to Load, not an id
                    // read back from the scene.
                    delegateLoadFinished(resID, isSuccess);
                }
            }, (SceneMgr.Scene scene) =>
            {
                if (delegateLoadProgress != null)
                    delegateLoadProgress(scene.Root.Progress);
            });
        }

        /// <summary>
        /// 重新加载
        /// </summary>
        [Obsolete("此方法已更新为多文档调用: Scene.Reload()")]
        public void Reload()
        {
        }

        /// <summary>
        /// 销毁场景
        /// </summary>
        [Obsolete("此方法已更新为多文档调用: Scene.Unload()")]

        public void Unload()
        {
            scene.Unload();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="delegateSaveFinished"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.Save()")]
        public void Save(ResourceInfoData resData, SaveFinished delegateSaveFinished = null)
        {
            // Overwrites any earlier callback still waiting for its save to finish.
            saveFinishedCallback = delegateSaveFinished;
            // Removing before adding keeps the handler attached once at most, so repeated Save
            // calls do not make OnSaveFinished run several times per completion.
            scene.SaveSceneFinishedEvent -= OnSaveFinished;
            scene.SaveSceneFinishedEvent += OnSaveFinished;
            scene.Save(null);
        }

        private void OnSaveFinished(SceneMgr.Scene desc, bool isSuccess)
        {
            // The handler removes itself from the scene that raised the event, so a later save not
            // started through Save does not call an old callback.
            desc.SaveSceneFinishedEvent -= OnSaveFinished;
            if (saveFinishedCallback != null)
            {
                // The id reported is the BuildParam of the field scene's root, read when the save
                // completes.
                saveFinishedCallback(scene.Root.BuildParam, isSuccess);
            }
        }

        [Obsolete("此方法已更新为多文档调用: Scene.SaveNew()")]
        public void SaveNew(string fileName, ResourceInfoData resData = null, SaveFinished saveFinished = null, bool isForce = false, bool isUniqueResName = true)
        {
            // Save and SaveNew listen on the same SaveSceneFinishedEvent, so a completion raised
            // while both handlers are attached runs both of them.
            saveNewFinishedCallback = saveFinished;
            scene.SaveSceneFinishedEvent -= OnSaveNewFinished;
            scene.SaveSceneFinishedEvent += OnSaveNewFinished;
            // SaveAs receives resData; the other parameters of this method are not passed on.
            scene.SaveAs(resData, null);
        }

        private void OnSaveNewFinished(SceneMgr.Scene desc, bool isSuccess)
        {
            // Removes itself as OnSaveFinished does.
            desc.SaveSceneFinishedEvent -= OnSaveNewFinished;
            if (saveNewFinishedCallback != null)
            {
                // Unlike OnSaveFinished, this reports the ResID of the scene that raised the
                // event, as it stands after SaveAs.
                saveNewFinishedCallback(desc.ResID, isSuccess);
            }
        }

        /// <summary>
        /// 设置节点信息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="text"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.SetInfo()")]
        public void SetInfo(string key, string text)
        {
            scene.SetInfo(key, text);
        }

        /// <summary>
        /// 获取节点信息
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetInfo()")]
        public string GetInfo(string key)
        {
            return scene.Root.GetInfo(key);
        }


        /// <summary>
        /// 创建场景节点
        /// </summary>
        /// <param name="buildParam"></param>
        /// <param name="downloadFinished"></param>
        /// <param name="progressUpdated"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.CreateSceneNode()")]
        public string CreateSceneNode(string buildParam, string type,
                                Action<GameObject, string> downloadFinished,
                                Action<float, string> progressUpdated = null,
                                object data = null)
        {
            // A new guid is made for every call and is the one given to the new node, to both
            // callbacks and returned. Callers use it to match callbacks to this request.
            string guid = Guid.NewGuid().ToString();

            // Converts the type string with SceneMgr.SceneUtil, whereas ReplaceSceneNode uses the
            // local SceneNodeTypeConverter.
            var ss = SceneMgr.SceneUtil.String2SceneNodeType(type);

            // The guid is handed to the scene as the new node's id, so a later lookup by this guid
            // finds the node.
            scene.CreateSceneNode(buildParam, ss, (SceneMgr.SceneNodeDescriptor descriptor, bool isSuccess) =>
            {
                if (downloadFinished != null)
                {
                    // The success flag is not forwarded; callers get the node's RealObject
                    // together with the guid.
                    downloadFinished(descriptor.RealObject, guid);
                }
            }, (SceneMgr.SceneNodeDescriptor descriptor) =>
            {
                if (progressUpdated != null)
                {
                    progressUpdated(descriptor.Progress, guid);
                }
            }, guid, data);

            // Returns at once, before creation finishes, so the caller has the guid before either
            // callback can run.
            return guid;
        }

        /// <summary>
        /// 移除场景节点
        /// </summary>
        /// <param name="guid"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.RemoveSceneNode()")]
        public void RemoveSceneNode(string guid)
        {
            scene.DeleteSceneNode(guid);
        }
        /// <summary>
        /// 移除场景节点
        /// </summary>
        /// <param name="go"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.RemoveSceneNode()")]
        public void RemoveSceneNode(GameObject go)
        {
            scene.DeleteSceneNode(go);
        }

        /// <summary>
        /// 替换模型节点
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="buildParam"></param>
        /// <param name="ReplaceFinished"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.ReplaceSceneNode()")]
        public void ReplaceSceneNode(string guid, string buildParam, string type,
            Action<GameObject, string> ReplaceFinished = null)
        {
            // Case-sensitive mapping: for example "EBOOK_PAGE" becomes Link3DP and "model" becomes
            // Unknown.
            var s = SceneNodeTypeConverter.String2SceneNodeType(type);
            scene.ReplaceSceneNode(guid, buildParam, s, (SceneMgr.SceneNodeDescriptor descriptor, bool isSuccess) =>
            {
                if (ReplaceFinished != null)
                {
                    // Reports the guid argument, so the caller can match the result to its replace
                    // request.
                    ReplaceFinished(descriptor.RealObject, guid);
                }
            });
        }

        /// <summary>
        /// 移除Model节点
        /// </summary>
        /// <param name="guid"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.RemoveChildren()")]
        public void RemoveChildren(string guid)
        {
            scene.DeleteChildrenOf(guid);
        }

        /// <summary>
        /// 获取guid
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetGuid()")]
        public string GetGuid(GameObject go)
        {
            // Uses the global SceneMgr lookup rather than the `scene` field, so it works without a
            // default scene, and it throws if no node is found for go.
            return SceneMgr.SceneManager.Instance.FindSceneNode(go).Guid;
        }

        /// <summary>
        /// 通过物体找到场景节点
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.FindSceneNode()")]
        public GameObject FindSceneNode(GameObject go)
        {
            // A null object returns null without asking the manager.
            if (go != null)
            {
                return SceneMgr.SceneManager.Instance.FindSceneNode(go).RealObject;
            }
            return null;
        }

        /// <summary>
        /// 查找场景节点类型
        /// </summary>
        /// <param name="guid"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.GetSceneNodeType()")]
        public SceneNodeType GetSceneNodeType(string guid)
        {
            // Throws if the guid does not name a node of the root.
            return SceneNodeTypeConverter.New2Old(scene.Root.GetSceneNode(guid).Type);
        }

        /// <summary>
        /// 通过guid获取节点
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.FindSceneNode()")]
        public GameObject FindSceneNode(string guid)
        {
            // Returns null only when there is no default scene.
            if (scene != null)
            {
                return SearchSecenNode(scene.Root, guid).RealObject;
            }
            return null;
        }
        /// <summary>
        /// Depth-first search in list order that enters a nested SceneDescriptor before moving on
        /// to its next sibling. For root [A, N[B, C], D] and the guid of C it checks A, then N,
        /// then goes into N and checks B and C, and returns C without reaching D. Returns null when
        /// no node at any depth matches.
        /// </summary>
        private SceneMgr.SceneNodeDescriptor SearchSecenNode(SceneMgr.SceneDescriptor scene, string guid)
        {
            for (int i = 0; i < scene.SceneNodes.Count; ++i)
            {
                if (scene.SceneNodes[i].Guid == guid)
                {
                    return scene.SceneNodes[i];
                }
                else
                {
                    //处理真3dp中的子场景
                    if (scene.SceneNodes[i] is SceneMgr.SceneDescriptor)
                    {
                        var found = SearchSecenNode(scene.SceneNodes[i] as SceneMgr.SceneDescriptor, guid);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 通过类型获取节点
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.FindSceneNode()")]
        public List<GameObject> FindSceneNode(SceneNodeType type)
        {
            // With no default scene the result is an empty list, never null.
            List<GameObject> ret = new List<GameObject>();
            if (scene != null)
            {
                SearchSecenNodeByType(scene.Root, type, ret);
            }
            return ret;
        }
        /// <summary>
        /// Visits nodes in pre-order and tests nested scene nodes themselves before their contents.
        /// For root [A, N[B]] where A and B map to Model, searching for Model returns [A, B]; if N
        /// maps to _3DP, searching for _3DP returns [N].
        /// </summary>
        private void SearchSecenNodeByType(SceneMgr.SceneDescriptor scene, SceneNodeType type, List<GameObject> ret)
        {
            for (int i = 0; i < scene.SceneNodes.Count; ++i)
            {
                if (SceneNodeTypeConverter.New2Old(scene.SceneNodes[i].Type) == type)
                {
                    ret.Add(scene.SceneNodes[i].RealObject);
                }

                //处理真3dp中的子场景
                if (scene.SceneNodes[i] is SceneMgr.SceneDescriptor)
                {
                    SearchSecenNodeByType(scene.SceneNodes[i] as SceneMgr.SceneDescriptor, type, ret);
                }
            }
        }

        /// <summary>
        /// 通过guid获取信息
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetSceneNodeDescriptor()")]
        public SceneNodeDescriptor GetSceneNodeDescriptor(string guid)
        {
            if (scene != null)
            {
                // Wraps the SceneMgr descriptor in the local descriptor type.
                return SceneNodeDescriptor.ToSelf(scene.Root.GetSceneNode(guid));
            }
            return null;
        }
        /// <summary>
        /// 通过gameobject获取信息
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        public SceneNodeDescriptor GetSceneNodeDescriptor(GameObject go)
        {
            // Looks up through the global manager, so it does not depend on the `scene` field.
            var node = SceneMgr.SceneManager.Instance.FindSceneNode(go);
            return SceneNodeDescriptor.ToSelf(node);
        }
        /// <summary>
        /// 获取所有的场景节点信息
        /// </summary>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetAllSceneNodeDescriptors()")]
        public List<SceneNodeDescriptor> GetAllSceneNodeDescriptors()
        {
            // Collects the SceneMgr descriptors first and then converts each one, keeping the same
            // order.
            List<SceneMgr.SceneNodeDescriptor> ret = new List<SceneMgr.SceneNodeDescriptor>();
            SearchAllSecenNode(scene.Root, ret);

            List<SceneNodeDescriptor> newret = new List<SceneNodeDescriptor>();
            foreach (var item in ret)
            {
                newret.Add(SceneNodeDescriptor.ToSelf(item));
            }
            return newret;
        }

        /// <summary>
        /// Flattens the tree in pre-order, putting each nested scene node before its own nodes:
        /// root [A, N[B], C] gives [A, N, B, C].
        /// </summary>
        private void SearchAllSecenNode(SceneMgr.SceneDescriptor scene, List<SceneMgr.SceneNodeDescriptor> ret)
        {
            for (int i = 0; i < scene.SceneNodes.Count; ++i)
            {
                ret.Add(scene.SceneNodes[i]);

                //处理真3dp中的子场景
                if (scene.SceneNodes[i] is SceneMgr.SceneDescriptor)
                {
                    SearchAllSecenNode(scene.SceneNodes[i] as SceneMgr.SceneDescriptor, ret);
                }
            }
        }
        /// <summary>
        /// 查询进度
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetProgress()")]
        public float GetProgress(string guid)
        {
            // Throws if the guid is not found by scene.Root.GetSceneNode.
            var guidProgress = scene.Root.GetSceneNode(guid).Progress;
            return guidProgress;
        }
        /// <summary>
        /// 设置场景里的Pickers是否显示
        /// </summary>
        /// <param name="isVisible"></param>
        [Obsolete("此方法已更新为多文档调用: Scene.SetPickersVisible()")]
        public void SetPickersVisible(bool isVisible)
        {
        }

        /// <summary>
        /// 获取场景节点
        /// </summary>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.GetSceneRoot()")]
        public GameObject GetSceneRoot()
        {
            // Needs a default scene; throws otherwise.
            return scene.Root.RealObject;
        }
        /// <summary>
        /// 获取场景节点下的子场景的 Root Node.
        /// </summary>
        [Obsolete("此方法已更新为多文档调用: Scene.GetNestedSceneRoot()")]
        public List<GameObject> GetNestedSceneRoot()
        {
            // Looks only at the root's direct children, unlike the recursive searches, so a scene
            // nested two levels deep is not listed.
            var list = new List<GameObject>();
            var root = this.scene.Root;
            foreach (var item in root.SceneNodes)
            {
                if (item is SceneMgr.SceneDescriptor)
                {
                    list.Add(item.RealObject);
                }
            }
            return list;
        }
        /// <summary>
        /// 设置层级关系
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        public void SetHierarchy(GameObject parent, GameObject child, bool worldPositionStays = true)
        {
            // The child is resolved to its scene node through SceneMgr.SceneUtil, while the parent
            // stays a GameObject.
            scene.RootSceneNode.SetHierarchy(parent, SceneMgr.SceneUtil.FindSceneNode(child), worldPositionStays);
        }
        /// <summary>
        /// 是否属于二级3dp
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        [Obsolete("此方法已更新为多文档调用: Scene.IsBelongToNested3dp()")]
        public bool IsBelongToNested3dp(GameObject go)
        {
            // True only when the node found for go is itself a SceneDescriptor; a null lookup
            // result also gives false, because `is` is false for null.
            var root = SceneMgr.SceneManager.Instance.FindSceneNode(go);
            return root is SceneMgr.SceneDescriptor;
        }
        [Obsolete("此方法已更新为多文档调用: Scene.GetNameSpaceFromGameObject()")]
        public string GetNameSpace(GameObject go)
        {
            return "";
        }
        [Obsolete("此方法已更新为多文档调用: Scene.GetGameObjectFromNameSpaceAndGuid()")]
        public GameObject GetGameObject(string goNameSpace, string guid)
        {
            // Returns null when there is no scene or no root node to start from.
            if (this.scene == null || this.scene.RootSceneNode == null) return null;

            // Breadth-first search from the root node; only RootNode items have their children
            // queued, so other nodes are treated as leaves. For Root[A, R2[B]] and the guid of B
            // the order is Root, A, R2, then B.
            Queue<SceneMgr.SceneNode> list = new Queue<SceneMgr.SceneNode>();
            list.Enqueue(this.scene.RootSceneNode);
            while (list.Count > 0)
            {
                var item = list.Dequeue();

                if (item.Guid.Equals(guid))
                {
                    return item.RealObject;
                }

                if (item is SceneMgr.RootNode)
                {
                    var root = item as SceneMgr.RootNode;
                    for (int i = 0; i < root.SceneNodes.Count; ++i)
                    {
                        list.Enqueue(root.SceneNodes[i]);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Forwards to the global manager; the lookup does not depend on the current default scene.
        /// </summary>
        public SceneMgr.Scene GetScene(string guid)
        {
            return SceneMgr.SceneManager.Instance.GetScene(guid);
        }
        public void DeleteScene(string guid)
        {
            // Forwards to the global manager, as the other DeleteScene overload does.
            SceneMgr.SceneManager.Instance.DeleteScene(guid);
        }
        public void DeleteScene(SceneMgr.Scene scene)
        {
            SceneMgr.SceneManager.Instance.DeleteScene(scene);
        }
        #endregion

        #region public的暂时用不到的方法
        /// <summary>
        /// Public overload taking GameObjects; it raises the event with the child first and the
        /// parent second.
        /// </summary>
        public void HierarchyChanged(GameObject parent, GameObject child)
        {
            if (HierarchyChangedEvent != null)
            {
                HierarchyChangedEvent(child, parent);
            }
        }
        /// <summary>
        /// Private overload attached to ChildMountedEvent; it maps both descriptors to their
        /// GameObjects before raising the event.
        /// </summary>
        private void HierarchyChanged(SceneMgr.SceneNodeDescriptor parent, SceneMgr.SceneNodeDescriptor child)
        {
            if (HierarchyChangedEvent != null)
            {
                HierarchyChangedEvent(child.RealObject, parent.RealObject);
            }
        }
        #endregion

    }

    /// <summary>
    /// 场景中节点描述类
    /// 放到此处是为了兼容引导功能模块，不用在日后方便直接删除
    /// </summary>
    public class SceneNodeDescriptor
    {
        /// <summary>
        /// Weak, so this descriptor does not keep the scene node alive; the methods below check
        /// Target and return null when the node has been collected.
        /// </summary>
        internal WeakReference NodeRef;

        /// <summary>
        /// The setters are internal, so only code in this assembly, such as ToSelf and the methods
        /// below, fills these values.
        /// </summary>
        public string Guid { get; internal set; }
        public string ResID { get; internal set; }
        public string Name { get; internal set; }
        public SceneNodeType Type { get; internal set; }
        public string RawType { get; internal set; }
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// Internal, so instances come only from code in this assembly.
        /// </summary>
        internal SceneNodeDescriptor()
        {
        }

        public List<SceneNodeDescriptor> GetChildren()
        {
            // Returns null after logging a warning when the node has been collected or is not a
            // SceneMgr.SceneNode.
            var sceneNode = NodeRef.Target as SceneMgr.SceneNode;
            if (sceneNode == null)
            {
                UnityEngine.Debug.LogWarning("Node Missing !");
                return null;
            }

            var ret = new List<SceneNodeDescriptor>();

            foreach (var transform in sceneNode.RealObject.GetComponentsInChildren<Transform>(false))
            {          
                List<SceneMgr.SceneNode> sceneNodes = sceneNode.Children;
                SceneMgr.SceneNode transformChildrenSceneNode = null;
                if (sceneNodes.Count > 0)
                {
                    transformChildrenSceneNode = sceneNodes[0];
                }
                // Entries whose Guid equals this descriptor's own Guid are left out.
                if (transformChildrenSceneNode != null && transformChildrenSceneNode.Guid != Guid)
                {
                    var sceneNodeDes = new SceneNodeDescriptor
                    {
                        Guid = transformChildrenSceneNode.Guid,
                        ResID = transformChildrenSceneNode.BuildParam,
                        Name = transformChildrenSceneNode.RealObject.name,
                        Type = SceneNodeTypeConverter.New2Old(transformChildrenSceneNode.Type),
                        NodeRef = new WeakReference(transformChildrenSceneNode),
                        gameObject = transformChildrenSceneNode.RealObject,
                    };
                    ret.Add(sceneNodeDes);
                }
            }
            return ret;
        }

        public SceneNodeDescriptor GetParent()
        {
            // Same missing-node handling as GetChildren.
            var sceneNode = NodeRef.Target as SceneMgr.SceneNode;
            if (sceneNode == null)
            {
                UnityEngine.Debug.LogWarning("Node Missing !");
                return null;
            }

            // Returns the descriptor of sceneNode.Parent as soon as the object has a transform
            // parent and that Parent is not null; the result is null when the object has no
            // transform parent or when Parent is null.
            Transform transParent = sceneNode.RealObject.transform.parent;
            while (transParent != null)
            {
                if (sceneNode.Parent != null)
                {
                    var parentsceneNode = sceneNode.Parent;

                    var sceneNodeDes = new SceneNodeDescriptor();
                    sceneNodeDes.Guid = parentsceneNode.Guid;
                    sceneNodeDes.ResID = parentsceneNode.BuildParam;
                    sceneNodeDes.Name = parentsceneNode.RealObject.name;
                    sceneNodeDes.Type = SceneNodeTypeConverter.New2Old(parentsceneNode.Type);
                    sceneNodeDes.NodeRef = new WeakReference(parentsceneNode);
                    sceneNodeDes.gameObject = parentsceneNode.RealObject;
                    return sceneNodeDes;
                }
                transParent = transParent.parent;
            }
            return null;
        }

        public string GetInfo(string key)
        {
            // Only a RootNode has Infos here; any other node type gives "".
            var sceneNode = NodeRef.Target as SceneMgr.RootNode;
            if (sceneNode != null)
            {
                // A missing key also gives "" rather than throwing.
                if (sceneNode.Infos.ContainsKey(key))
                {
                    return sceneNode.Infos[key];
                }
            }
            return "";
        }

        /// <summary>
        /// Copies the values once, so later changes to the node are not reflected apart from what
        /// NodeRef still reaches. NodeRef points to descriptor.SceneNode, not to the descriptor
        /// itself, and a null descriptor throws.
        /// </summary>
        internal static SceneNodeDescriptor ToSelf(SceneMgr.SceneNodeDescriptor descriptor)
        {
            var ret = new SceneNodeDescriptor
            {
                gameObject = descriptor.RealObject,
                Type = SceneNodeTypeConverter.New2Old(descriptor.Type),
                Guid = descriptor.Guid,
                ResID = descriptor.BuildParam,
                Name = descriptor.RealObject.name,
                NodeRef = new WeakReference(descriptor.SceneNode)
            };
            return ret;
        }
    }

    /// <summary>
    /// Maps between type strings, SceneMgr.SceneNodeType and the local SceneNodeType; the mappings
    /// are not one-to-one, so round trips can change values.
    /// </summary>
    internal static class SceneNodeTypeConverter
    {
        /// <summary>
        /// Several strings share one result: "_3DP", "EBOOK_PAGE", "KNOWLEDGE_CARD_TEMPLATE",
        /// "KNOWLEDGE_CARD_CELL" and "Link3DP" all give Link3DP, and "_3DPRoot" and "Copy3DP" give
        /// Copy3DP. Matching is exact and case-sensitive; anything else gives Unknown.
        /// </summary>
        public static SceneMgr.SceneNodeType String2SceneNodeType(string type)
        {
            switch (type)
            {
                case "MODEL": return SceneMgr.SceneNodeType.Model;
                case "ROLE_CONFIG_FILE": return SceneMgr.SceneNodeType.Character;
                case "EARTH_SURFACE": return SceneMgr.SceneNodeType.UnityScene;
                case "_3DP":
                case "EBOOK_PAGE":
                case "KNOWLEDGE_CARD_TEMPLATE":
                case "KNOWLEDGE_CARD_CELL":
                case "Link3DP": return SceneMgr.SceneNodeType.Link3DP;
                case "CAMERA": return SceneMgr.SceneNodeType.Camera;
                case "GUI": return SceneMgr.SceneNodeType.GUI;
                case "EFFECT": return SceneMgr.SceneNodeType.Effect;
                case "SKELETAL_MODEL": return SceneMgr.SceneNodeType.SkeletalModel;
                case "EMPTY": return SceneMgr.SceneNodeType.Empty;
                case "_3DPPT": return SceneMgr.SceneNodeType._3DPPT;
                case "VOXEL": return SceneMgr.SceneNodeType.VoxelTerrain;
                case "_3DPRoot":
                case "Copy3DP": return SceneMgr.SceneNodeType.Copy3DP;
                case "ANIMAL_CONFIG_FILE": return SceneMgr.SceneNodeType.Animal;
                case "DYNAMIC_WEATHER_CONFIG_FILE": return SceneMgr.SceneNodeType.Environment;
                default: return SceneMgr.SceneNodeType.Unknown;
            }
        }
        /// <summary>
        /// Returns one string per type, so "EBOOK_PAGE" passed through String2SceneNodeType and
        /// back comes out as "Link3DP". Types that are not listed give "UNKNOWN", which
        /// String2SceneNodeType maps back to Unknown through its default case.
        /// </summary>
        public static string SceneNodeType2String(SceneMgr.SceneNodeType type)
        {
            switch (type)
            {
                case SceneMgr.SceneNodeType.Model: return "MODEL";
                case SceneMgr.SceneNodeType.Character: return "ROLE_CONFIG_FILE";
                case SceneMgr.SceneNodeType.UnityScene: return "EARTH_SURFACE";
                case SceneMgr.SceneNodeType.Link3DP: return "Link3DP";
                case SceneMgr.SceneNodeType.Copy3DP: return "Copy3DP";
                case SceneMgr.SceneNodeType.Camera: return "CAMERA";
                case SceneMgr.SceneNodeType.GUI: return "GUI";
                case SceneMgr.SceneNodeType.Effect: return "EFFECT";
                case SceneMgr.SceneNodeType.SkeletalModel: return "SKELETAL_MODEL";
                case SceneMgr.SceneNodeType.Empty: return "EMPTY";
                case SceneMgr.SceneNodeType._3DPPT: return "_3DPPT";
                case SceneMgr.SceneNodeType.VoxelTerrain: return "VOXEL";
                case SceneMgr.SceneNodeType.Animal: return "ANIMAL_CONFIG_FILE";
                case SceneMgr.SceneNodeType.Environment: return "DYNAMIC_WEATHER_CONFIG_FILE";
                default: return "UNKNOWN";
            }
        }

        /// <summary>
        /// Collapses both Link3DP and Copy3DP to _3DP and renames UnityScene to Scene and
        /// Environment to Weather; any type that is not listed becomes Unknown.
        /// </summary>
        public static SceneNodeType New2Old(SceneMgr.SceneNodeType type)
        {
            switch (type)
            {
                case SceneMgr.SceneNodeType.Model: return SceneNodeType.Model;
                case SceneMgr.SceneNodeType.Character: return SceneNodeType.Character;
                case SceneMgr.SceneNodeType.UnityScene:return SceneNodeType.Scene;
                case SceneMgr.SceneNodeType.Link3DP: return SceneNodeType._3DP;
                case SceneMgr.SceneNodeType.Copy3DP: return SceneNodeType._3DP;
                case SceneMgr.SceneNodeType.Camera: return SceneNodeType.Camera;
                case SceneMgr.SceneNodeType.GUI: return SceneNodeType.GUI;
                case SceneMgr.SceneNodeType.Effect: return SceneNodeType.Effect;
                case SceneMgr.SceneNodeType.SkeletalModel: return SceneNodeType.SkeletalModel;
                case SceneMgr.SceneNodeType.Empty: return SceneNodeType.Empty;
                case SceneMgr.SceneNodeType._3DPPT: return SceneNodeType._3DPPT;
                case SceneMgr.SceneNodeType.VoxelTerrain: return SceneNodeType.VoxelTerrain;
                case SceneMgr.SceneNodeType.Animal: return SceneNodeType.Animal;
                case SceneMgr.SceneNodeType.Environment: return SceneNodeType.Weather;
                default: return SceneNodeType.Unknown;
            }
        }
    }
}
