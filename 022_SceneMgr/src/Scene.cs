/*
 * Wraps a single scene root node and exposes loading, saving, unloading and node editing for the
 * whole scene. The constructor creates the root as a Link3DP node cast to RootNode, subscribes
 * private relays to its internal load, save and unload events, and wraps it in a SceneDescriptor
 * stored in Root. The relays re-raise those events as Scene events with this Scene as sender.
 * Per-call callbacks given to Load, Save, SaveAs, CreateSceneNode and ReplaceSceneNode are wrapped
 * so they receive this Scene, or a pooled SceneNodeDescriptor looked up by the node's hash code,
 * instead of the raw SceneNode. Dispose destroys the root and clears every handler, after which
 * members that use RootSceneNode dereference null.
 */
using System;
using System.Reflection;
using System.Xml;
using ResTransfer;
using CustomTypeInterface;
using UnityEngine;

namespace SceneMgr
{
    /// <summary>
    /// 场景相关的事件(场景加载）
    /// </summary>
    public class Scene : IDisposable
    {
        //事件回调
        private LoadSaveSceneEvent LoadSceneFinishedHandler; //场景加载完成(或失败）后的事件
        /// <summary>
        /// Invoked from OnSaveSceneFinished, with this Scene as sender, whenever the root node
        /// raises SaveFinishedEvent.
        /// </summary>
        private LoadSaveSceneEvent SaveSceneFinishedHandler; // 场景保存后的事件

        /// <summary>
        /// Invoked from OnSceneUnloaded with isSuccess hard-coded to true, because the root node's
        /// unload event carries no status.
        /// </summary>
        private LoadSaveSceneEvent UnloadSceneFinishedHandler; // 场景卸载回调

        /// <summary>
        /// Raised with no arguments at the start of Save, SaveAs, SaveToLocalFile and SaveToMemory,
        /// giving subscribers a point to write pending state into nodes before the tree is
        /// serialized.
        /// </summary>
        private event BeforeSerialzationEvent BeforeSerializationHandler;

        /// <summary>
        /// 场景加载完成回调
        /// </summary>
        public event LoadSaveSceneEvent LoadSceneFinishedEvent
        {
            add { LoadSceneFinishedHandler += value; }
            remove { LoadSceneFinishedHandler -= value; }
        }

        /// <summary>
        /// 场景保存完成后调用的事件
        /// </summary>
        public event LoadSaveSceneEvent SaveSceneFinishedEvent
        {
            add { SaveSceneFinishedHandler += value; }
            remove { SaveSceneFinishedHandler -= value; }
        }

        /// <summary>
        /// 场景卸载后调用的事件
        /// </summary>
        public event LoadSaveSceneEvent UnloadSceneFinishedEvent
        {
            add { UnloadSceneFinishedHandler += value; }
            remove { UnloadSceneFinishedHandler -= value; }
        }

        /// <summary>
        /// 场景序列化之前调用的事件
        /// </summary>
        public event BeforeSerialzationEvent BeforeSerializationEvent
        {
            add { BeforeSerializationHandler += value; }
            remove { BeforeSerializationHandler -= value; }
        }

        /// <summary>
        /// Set once from the constructor's guid; it is independent of ResID, which can change while
        /// SceneID stays the same.
        /// </summary>
        public string SceneID; //场景的唯一标识

        /// <summary>
        /// 得到当前场景的资源ID
        /// </summary>
        public string ResID
        {
            // Not stored on Scene: it is read live from the root node's BuildParam each time, so
            // it reflects whatever parameter the root currently holds.
            get { return RootSceneNode.BuildParam; }
        }

        /// <summary>
        /// 这个场景的描述符，Root是场景的根节点，可以使用场景描述符的API进行场景操作
        /// </summary>
        public SceneDescriptor Root;

        /// <summary>
        /// Created in the constructor and set to null by Dispose; every scene operation below goes
        /// through it.
        /// </summary>
        internal RootNode RootSceneNode;

        /// <summary>
        /// 得到场景的加载模式
        /// </summary>
        public LoadMode Mode
        {
            // The setter never assigns the mode; it only loads when Default is given and
            // unloads for any other value, so reading Mode afterwards shows whatever the root node
            // holds.
            get { return RootSceneNode.mode; }
            set
            {
                if (value == LoadMode.Default)
                {
                    RootSceneNode.Load();
                }
                else
                {
                    RootSceneNode.Unload();
                }
            }
        }

        /// <summary>
        /// 初始化场景构造函数
        /// </summary>
        /// <param name="guid">要赋给新场景的ID</param>
        internal Scene(string guid)
        {
            SceneID = guid;
            // Creating the root here means Root and RootSceneNode are non-null from construction
            // until Dispose.
            CreateRootSceneNode();
        }

        /// <summary>
        /// 根据自己的ID从资源目录中加载场景
        /// </summary>
        public void Load(string resID, LoadMode mode = LoadMode.Default, LoadSaveSceneEvent loadFinished = null,
                         LoadSceneProgressEvent progressUpdated = null )
        {
            // The wrappers pass this Scene instead of the node; a null loadFinished or
            // progressUpdated is skipped. The scene-wide LoadSceneFinishedEvent is separate, wired
            // through the InternalLoadFinished subscription made in CreateRootSceneNode. The
            // trailing null fills the data slot that CreateSceneNode fills with its data argument.
            RootSceneNode.Load(resID, mode,
                        delegate(SceneNode node, bool isSuccess) //加载完成回调
                        {
                            if (loadFinished != null)
                            {
                                loadFinished(this, isSuccess);
                            }
                        },
                        delegate(SceneNode node) //加载中回调
                        {
                            if (progressUpdated != null)
                            {
                                progressUpdated(this);
                            }
                        },
                        null);
        }

        /// <summary>
        /// 从本地加载场景
        /// </summary>
        /// <param name="fileName">场景地址</param>
        public void LoadFromLocalFile(string fileName, LoadMode mode = LoadMode.Default)
        {
            // A null or empty fileName is ignored silently, with no warning and no callback.
            if (fileName != null && !string.IsNullOrEmpty(fileName))
            {
                RootSceneNode.LoadFromLocalFile(fileName, mode);
            }
        }

        /// <summary>
        /// 从xml对象中加载场景
        /// </summary>
        /// <param name="sceneDoc"></param>
        public void LoadFromMemory(XmlDocument sceneDoc)
        {
            // Expects a document produced by SaveToMemory; a null document or one with no child
            // nodes only logs a warning.
            if (sceneDoc != null)
            {
                if (sceneDoc.ChildNodes.Count != 0)
                {
                    // Mode here is the getter, so the scene reloads in the mode the root node
                    // currently holds.
                    RootSceneNode.LoadFromMemory(sceneDoc, Mode);
                }
                else
                {
                    Logger.LogWarning("Please Invoke SaveToMemory() First!");
                }
            }
            else
            {
                Logger.LogWarning("sceneDoc is null");
            }
        }


        /// <summary>
        /// 将场景保存为一个新的场景，这会直接更改当前Scene的ResID
        /// </summary>
        /// <param name="resData">新的ResourceInfoData</param>
        public void SaveAs(ResourceInfoData resData, LoadSaveSceneEvent saveFinished = null)
        {
            // A null resData does nothing at all: BeforeSerializationEvent is not raised and
            // saveFinished is never called.
            if (resData != null)
            {
                if (BeforeSerializationHandler != null)
                {
                    BeforeSerializationHandler();
                }

                // The wrapper swaps the node argument for this Scene; the final null is passed
                // through as given.
                RootSceneNode.SaveAs(resData, delegate(SceneNode node, bool isSuccess) //保存完成回调
                {
                    if (saveFinished != null)
                    {
                        saveFinished(this, isSuccess);
                    }
                }, null);
            }
        }
        

        /// <summary>
        /// 保存场景，将场景信息保存到当前场景的资源目录下，ResID保持不变
        /// </summary>
        public void Save(LoadSaveSceneEvent saveFinished = null)
        {
            // Unlike SaveAs there is no argument check, so BeforeSerializationEvent is raised on
            // every call.
            if (BeforeSerializationHandler != null)
            {
                BeforeSerializationHandler();
            }

            RootSceneNode.Save(delegate(SceneNode node, bool isSuccess) //保存完成回调
            {
                if (saveFinished != null)
                {
                    saveFinished(this, isSuccess);
                }
            });
        }

        /// <summary>
        /// 将场景保存到本地文件
        /// </summary>
        /// <param name="fileName">保存的位置 </param>
        public void SaveToLocalFile(string fileName)
        {
            // BeforeSerializationEvent fires before the fileName check, so it is raised even when
            // an empty name means nothing gets written.
            if (BeforeSerializationHandler != null)
            {
                BeforeSerializationHandler();
            }

            if (fileName != null && !string.IsNullOrEmpty(fileName))
            {
                try
                {
                    // Any exception from writing is caught and logged through Unity's Debug.Log,
                    // so callers never see it thrown and get no completion callback.
                    RootSceneNode.SaveToLocalFile(fileName, null, false);
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
        }

        /// <summary>
        /// 将场景保存到Xml中
        /// </summary>
        /// <returns>最后得到的Xml文档</returns>
        public XmlDocument SaveToMemory()
        {
            if (BeforeSerializationHandler != null)
            {
                BeforeSerializationHandler();
            }

            //使用XmlMemoryWriter保存到内存
            XmlDocument sceneDoc = new XmlDocument();
            // The writer is constructed for its effect on sceneDoc and then discarded; the filled
            // document is what the method returns.
            new XmlMemoryWriter(RootSceneNode, sceneDoc);

            return sceneDoc;
        }

        /// <summary>
        /// 场景存储位置
        /// </summary>
        /// <param name="data"></param>
        /// <param name="updateFinished"></param>
        public void UpdateSceneFileInfo(ResourceInfoData data, LoadSaveSceneEvent updateFinished = null)
        {
            // data must be non-null because data.ResourceID is read before the call.
            // updateFinished runs, always with true, only when the transfer component hands back a
            // non-null ResourceInfoData; on a null result it is never called.
            ResTransferCompontent.Instance.UpdateResourceInfo(data.ResourceID, data, delegate(ResourceInfoData resInfor)
            {
                if (resInfor != null && updateFinished != null)
                {
                    updateFinished(this, true);
                }
            });
        }

        /// <summary>
        /// 创建新的场景节点数
        /// 要保证SceneNodeType与CustomType的对应
        /// </summary>
        /// <param name="buildParam">代表资源来源(场景编辑器中即表示资源的buildParam,等价于SceneNode里的资源ID）
        /// 决定CustomType的实例化方式
        /// </param>
        /// <param name="type">场景树形节点的类型,决定SceneNode的实例化方式</param>
        /// <param name="guid">希望赋予节点的GUID，可以为null使用随机guid</param>
        /// <param name="loadFinished">场景节点加载完成的回调事件</param>
        public SceneNodeDescriptor CreateSceneNode(string buildParam, SceneNodeType type,
            SceneNodeLoadSaveEvent loadFinished = null, SceneNodeProgressEvent progressUpdated = null, 
            string guid = null, object data = null)
        {
            // A null result from the root node returns null here with nothing attached, loaded or
            // called back.
            SceneNode node = RootSceneNode.CreateSceneNode(type, guid, buildParam);

            //场景根对象下创建新对象的情况
            if (node != null)
            {
                // The node is parented under the root's RealObject before loading; the final true
                // matches the keepWorld value SetHierarchy below uses for non-GUI parents.
                RootSceneNode.SetHierarchy(RootSceneNode.RealObject, node, true, true);

                // Loads in the root's current mode, so new nodes follow the scene's mode. Both
                // callbacks receive the node's pooled descriptor, looked up by hash code.
                node.Load(buildParam, RootSceneNode.mode, 
                    delegate(SceneNode sceneNode, bool isSuccess) //加载完成回调
                    {
                        if (loadFinished != null)
                        {
                            loadFinished(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()), isSuccess);
                        }
                    },
                    delegate(SceneNode sceneNode) //加载中回调
                    {
                        if (progressUpdated != null)
                        {
                            progressUpdated(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
                        }
                    },
                    data);

                // Looked up with the same hash-code key the callbacks use.
                return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(node.GetHashCode());
            }

            return null;
        }

        public SceneNodeDescriptor ReplaceSceneNode(string guid, string buildParam, SceneNodeType type, 
            SceneNodeLoadSaveEvent loadFinished = null, SceneNodeProgressEvent progressUpdated = null, object data = null)
        {
            // The root node replaces the node with this guid by one of the given type; a null
            // result makes the method return null without touching the callbacks.
            SceneNode newNode = RootSceneNode.ReplaceSceneNode(guid, type);
            
            if (newNode != null)
            {
                // Only nodes in Default mode are reloaded with the new buildParam; in
                // any other mode the parameter is just stored and no load or callbacks happen.
                if (newNode.mode == LoadMode.Default)
                {
                    newNode.Load(buildParam, newNode.mode,
                    delegate (SceneNode sceneNode, bool isSuccess) //加载完成回调
                    {
                        if (loadFinished != null)
                        { 
                            loadFinished(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()), isSuccess);
                        }
                    },
                    delegate (SceneNode sceneNode) //加载中回调
                    {
                        if (progressUpdated != null)
                        { 
                            progressUpdated(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode())); 
                        }
                    },
                    data);
                }
                else
                {
                    newNode.BuildParam = buildParam;
                }
            }
            else
            {
                return null;
            }

            return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(newNode.GetHashCode());
        } 

        /// <summary>
        /// 加载树形节点
        /// </summary>
        /// <param name="guid">节点的guid</param>
        /// <param name="isRecursive">是否递归加载其子节点</param>
        [System.Obsolete("此方法已转移到: SceneNodeDescriptor.Load(bool isRecursive)", false)]
        public void LoadSceneNode(string guid, bool isRecursive = false)
        {
            // A guid not found in this scene logs a warning and stops; during recursion this skips
            // only that branch.
            if (RootSceneNode.IsContainSceneNode(guid) == false)
            {
                Logger.LogWarning(string.Format("SceneNode with {0} not existed in this scene, Operation Denied!", guid));
                return;
            }

            SceneNode temp = RootSceneNode.GetSceneNode(guid);
            // Parent loads first, then each child subtree in ChildGuids order, depth first; every
            // child is checked against the scene again by the recursive call.
            temp.Load();

            if (isRecursive)
            {
                for (int i = 0; i < temp.ChildGuids.Count; i++)
                {
                    LoadSceneNode(temp.ChildGuids[i], isRecursive);
                }
            }
        }  

        /// <summary>
        /// 卸载树形节点
        /// </summary>
        /// <param name="guid">节点的guid</param>
        /// <param name="isRecursive">是否递归卸载子节点</param>
        [System.Obsolete("此方法已转移到: SceneNodeDescriptor.Unload(bool isRecursive)", false)]
        public void UnloadSceneNode(string guid, bool isRecursive = false)
        {
            if (RootSceneNode.IsContainSceneNode(guid) == false)
            {
                Logger.LogWarning(string.Format("SceneNode with {0} not existed in this scene, Operation Denied!", guid));
                return;
            }

            SceneNode temp = RootSceneNode.GetSceneNode(guid);
            // Same order as LoadSceneNode: the node unloads before its children, each child
            // subtree handled depth first.
            temp.Unload();

            if (isRecursive)
            {
                for (int i = 0; i < temp.ChildGuids.Count; i++)
                {
                    UnloadSceneNode(temp.ChildGuids[i], isRecursive);
                }
            }
        }

        /// <summary>
        /// 删除单个树形节点
        /// </summary>
        /// <param name="guid">节点的guid</param>
        public void DeleteSceneNode(string guid)
        {
            RootSceneNode.DeleteSceneNode(guid);
        }

        /// <summary>
        /// 删除单个树形节点
        /// </summary>
        /// <param name="obj">需要删除的场景节点对应的GameObject</param>
        public void DeleteSceneNode(GameObject obj)
        {
            // The result of FindSceneNode is dereferenced directly, so obj must belong to a scene
            // node.
            RootSceneNode.DeleteSceneNode(SceneUtil.FindSceneNode(obj).Guid);
        }

        /// <summary>
        /// 删除sceneNode的所有子节点
        /// </summary>
        /// <param name="parentGuid">节点的guid</param>
        public void DeleteChildrenOf(string parentGuid)
        {
            RootSceneNode.DeleteChildrenOf(parentGuid);
        }

        /// <summary>
        /// 删除sceneNode的所有子节点
        /// </summary>
        /// <param name="parent">场景节点对应的GameObject</param>
        public void DeleteChildrenOf(GameObject parent)
        {
            // As with DeleteSceneNode(GameObject), parent must map to a scene node or the Guid
            // read throws.
            RootSceneNode.DeleteChildrenOf(SceneUtil.FindSceneNode(parent).Guid);
        }

        /// <summary>
        /// 设置场景的附加信息
        /// </summary>
        /// <param name="key">关键字</param>
        /// <param name="info">值</param>
        public void SetInfo(string key, string info)
        {
            // A null key or info is ignored; empty strings are passed through.
            if (key != null && info != null)
                RootSceneNode.SetInfo(key, info);
        }

        /// <summary>
        /// 删除指定key的场景的附加信息
        /// </summary>
        /// <param name="key">要删除的记录的key</param>
        public void DeleteInfo(string key)
        {
            if (key != null)
                RootSceneNode.DeleteInfo(key);
        }

        /// <summary>
        /// 场景中设置直接设置SceneNode之间的parent-child关系
        /// </summary>
        /// <param name="parent">父节点对应的GameObject</param>
        /// <param name="child">子节点对应的GameObject</param>
        public void SetHierarchy(GameObject parent, GameObject child)
        {
            // Null parent or child returns without any change.
            if (child == null || parent == null)
            {
                return;
            }
            // keepWorld is true for every parent except one whose node type is GUI.
            bool _keepWorld = true;
            SceneNode _parentNode = SceneUtil.FindSceneNode(parent);
            if (_parentNode.Type == SceneNodeType.GUI)
            {
                _keepWorld = false;
            }
            
            RootSceneNode.SetHierarchy(parent, SceneUtil.FindSceneNode(child), true, _keepWorld);
            //对GUI元素的二次处理
            SceneNode _sceneParent = SceneUtil.FindSceneNode(parent);
            if (_sceneParent.Type == SceneNodeType.GUI)
            {
                // For GUI parents, the factory registered for the GUI type is searched by
                // reflection for a public OnAddChildEvent method, which is then called with the
                // parent's RealObject and the child GameObject; a null factory or a missing method
                // skips this step.
                ICustomTypeFactory _customTypeFactory = CustomTypeLoader.Instance.FindFactory(_sceneParent.Type).CustomTypeFactory;
                if (_customTypeFactory != null)
                {
                    MethodInfo _onAddChildMethod = _customTypeFactory.GetType().GetMethod("OnAddChildEvent");
                    if (_onAddChildMethod != null)
                    {
                        object[] pars = { _sceneParent.RealObject, child };
                        _onAddChildMethod.Invoke(_customTypeFactory, pars);
                    }
                }
            }
        }

        /// <summary>
        /// 卸载场景
        /// </summary>
        public void Unload()
        {
            RootSceneNode.Unload();
        }

        /// <summary>
        /// 回收场景资源
        /// </summary>
        public void Dispose()
        {
            // The null-conditional call lets Dispose run twice. Clearing the handlers means any
            // later event from the old root reaches no subscribers.
            RootSceneNode?.Destroy();
            RootSceneNode = null;
            LoadSceneFinishedHandler = null;
            SaveSceneFinishedHandler = null;
            UnloadSceneFinishedHandler = null; 
            BeforeSerializationHandler = null;
        }

        /// <summary>
        /// 创建RootSceneNode，并绑定场景的事件
        /// </summary>
        void CreateRootSceneNode()
        {
            // The factory must return a RootNode for Link3DP, otherwise the as-cast yields null
            // and the next line throws.
            RootSceneNode = SceneNodeFactory.CreateSceneNode(SceneNodeType.Link3DP) as RootNode;
            RootSceneNode.IsSceneRoot = true;
            // These three subscriptions are the only path by which root-node events become Scene
            // events.
            RootSceneNode.InternalLoadFinished += OnLoadSceneFinished;
            RootSceneNode.SaveFinishedEvent += OnSaveSceneFinished;
            RootSceneNode.InternalUnloadEvent += OnSceneUnloaded;
            // Root is built last, after IsSceneRoot and the relays are set on the node it wraps.
            Root = new SceneDescriptor(RootSceneNode);
        }

        /// <summary>
        /// 场景节点加载完成后调用场景的加载完成回调
        /// </summary>
        void OnLoadSceneFinished(SceneNode sceneNode, bool isSuccess)
        {
            if (LoadSceneFinishedHandler != null)
            {
                LoadSceneFinishedHandler(this, isSuccess);
            }
        }

        void OnSaveSceneFinished(SceneNode sceneNode, bool isSuccess)
        {
            if (SaveSceneFinishedHandler != null)
            {
                SaveSceneFinishedHandler(this, isSuccess);
            }
        }

        /// <summary>
        /// 场景节点卸载后调用场景的卸载回调
        /// </summary>
        void OnSceneUnloaded(SceneNode sceneNode)
        {
            if (UnloadSceneFinishedHandler != null)
            {
                UnloadSceneFinishedHandler(this, true);
            }
        }
    }
}
