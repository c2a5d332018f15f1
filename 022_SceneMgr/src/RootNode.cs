using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using GarreLor;
using Tomato;

using ActionSystemShell;
using CustomTypeInterface;

using ResTransfer;
using System.Xml;
using Newtonsoft.Json;

namespace SceneMgr
{
    /// <summary>
    /// Root of a 3D page scene. It keeps every node in the scene in a flat map keyed by guid and
    /// holds a separate set of string notes. It also handles loading the scene and saving it as a
    /// resource.
    /// </summary>
    internal sealed class RootNode : SceneNode
    {
        private static readonly string POSTFIX = ".3dp";
        private static readonly string NAME = "3DP Root";

        internal SceneFactory.LoadSceneData loadSceneData = null;

        public bool IsSceneRoot = false;
        public string modelBuildParam;
        public SceneNodeType modelType;
        #region Constructor

        public RootNode(SceneNodeType type)
            : base(type)
        {
            RealObject.name = NAME;
            RootSceneNode = this;
        }
        #endregion

        #region Public Interfaces

        /// <summary>
        /// Create a SceneNode of Scene
        ///     It just need three paramters.
        /// </summary>
        ///
        /// <param name="type">SceneNode type</param>
        /// <param name="buildParam">The parameters to build SceneNode</param>
        /// <param name="guid">the SceneNode ID</param>
        ///
        /// <returns>The new SceneNode.</returns>
        ///
        /// Cautions:
        ///     First, SceneNode call CreatePrimitiveNode Function to create a base PrimitiveObject
        ///     Second, SceneNode set the attributes of new PrimitiveObject
        ///     Third, SceneNode combine with the new PrimitiveObject, so when users create a SceneNode, they also get a PrimitiveObject at the same time
        ///     
        ///     The type of the PrimitiveObject depends on the SceneNode type
        ///     
        ///     If users want to change SceneNode type, it is suggested that user create a new SceneNode with the needed type, then add the old attribute to the new one.
        ///     In this way, the same SceneNode will have the different PrimitiveOject type, user can switch from each other according to the needs.

        public SceneNode CreateSceneNode(SceneNodeType type, string guid = null, string buildParam = null)
        {
            /* Create 3d scene root manually when primitives added to scene.
             * The scene may contain the scene root actually, or not.
             * The purpose for creating here is to get the right sorting layer.
             */
            if (RealObject == null)
            {
                RealObject = new GameObject(NAME);
            }
            // The node is built first and checked for a duplicate guid afterwards. When the guid
            // is already in use, a fresh one replaces it so AddSceneNode does not skip the node
            // silently.
            SceneNode newNode = PrivateCreateSceneNode(type, guid, buildParam);
            if (IsContainSceneNode(guid))
            {
                newNode.Guid = System.Guid.NewGuid().ToString();
                Logger.LogWarning("Guid of SceneNode Duplicated! Regenerated!");
            }
            AddSceneNode(newNode);

            return newNode;
        }

        /// <summary>
        /// Replace a SceneNode of Scene because of using the same guid for SceneFactory.Reload
        ///     It just need two paramters.
        /// </summary>
        ///
        /// <param name="guid">the SceneNode ID</param>
        /// <param name="type">The type to be replaced </param>
        ///
        /// <returns>The new SceneNode.</returns>
         public SceneNode ReplaceSceneNode(string guid, SceneNodeType type)
        {
            if (!IsContainSceneNode(guid))
            {
                Logger.LogWarning(String.Format("SceneNode of {0} isn't existed in this Scene, Operation Denied!", guid));
                return null;
            }

            var oldNode = GetSceneNode(guid);
            // The new node reuses the old guid. The old node must be deleted before AddSceneNode
            // runs, because AddSceneNode ignores a guid that is already in the map.
            var newNode = PrivateCreateSceneNode(type, guid, null);
            // The parent object is read now, while oldNode still exists, because DeleteSceneNode
            // below destroys it.
            var parentPrimitive = oldNode.Parent.RealObject;
            newNode.Guid = guid;
            newNode.mode = oldNode.mode;
        
            newNode.InheritBasicalComponents(oldNode.RealObject);
            // This is called before the delete so the new node joins the same scene as the old one
            // while the old parent still resolves.
            SetHierarchy(oldNode.RealObject.transform.parent.gameObject, newNode,true, false);
            
            //remove old node in scene RootNode
            DeleteSceneNode(guid);
            newNode.SetParent(parentPrimitive, true, false);
            //new node add in scene RootNode
            AddSceneNode(newNode);
            // The descriptor is registered only after the node is in the map under its reused
            // guid.
            SceneNodeDescriptorPool.Instance.AddSceneNodeDescriptor(newNode);

            return newNode;
        }
        /// <summary>
        /// Set some useful infomation of Scene
        ///     It just need two paramters.
        /// </summary>
        ///
        /// <param name="key">the key to be set</param>
        /// <param name="info">the info to be set</param>
        ///
        ///     Info is always used to send some message that other scene node needs to know.

        public void SetInfo(string key, string info)
        {
            // This overwrites any existing value for the key, so repeated calls keep only the last
            // info.
            infos[key] = info;
        }
        /// <summary>
        /// Set The child and the parent of SceneNode
        /// </summary>
        /// <param name="parent">The parent to be Set</param>
        /// <param name="child">The child to be set</param>
        /// <param name="worldPositionStays">Set the GameObject or not</param>
        public void SetHierarchy(GameObject parent, SceneNode child, bool worldPositionStays = true, bool setGameObjectHierarchy = true)
        {
            SceneNode findNode = SceneUtil.FindSceneNode(parent);
            // The parent is accepted when it shares the child's root or is the root itself.
            // Otherwise the call only logs a warning and leaves the hierarchy unchanged.
            if (findNode.RootSceneNode != child.RootSceneNode &&
                findNode != child.RootSceneNode)
            {
                Logger.LogWarning(String.Format("{0} and {1}", findNode.RealObject.name, child.RealObject.name) + " is not in the same Scene, Operation Denied!");
                return;
            }

            child.SetParent(parent, worldPositionStays, setGameObjectHierarchy);
        }
        /// <summary>
        /// Delete the SceneNode with the guid
        /// </summary>
        /// <param name="guid">The ID to locate the SceneNode</param>
        public void DeleteSceneNode(string guid)
        {
            DeleteOneSceneNode(guid);
        }

        /// <summary>
        /// Delete all Children SceneNodes of the Parent with the ID
        /// </summary>
        /// <param name="parentGuid">The ID of Parent</param>
        public void DeleteChildrenOf(string parentGuid)
        {
            if (IsContainSceneNode(parentGuid))
            {
                // This deletes only the direct children listed on the parent. The parent itself
                // stays, and unknown guids are skipped.
                foreach(var childGuid in sceneNodes[parentGuid].ChildGuids)
                {
                    DeleteOneSceneNode(childGuid);
                }
            }
        }
        #endregion
        #region Add and RemoveSceneNode in RootNode memory
        /// <summary>
        /// Add SC node to RootNode
        /// </summary>
        /// <param name="sceneNode">the SceneNode to be add</param>
        internal void AddSceneNode(SceneNode sceneNode)
        {
            // A duplicate guid is ignored, so the create event fires at most once per guid.
            if (!IsContainSceneNode(sceneNode.Guid))
            {
                sceneNode.RootSceneNode = this;
                sceneNodes.Add(sceneNode.Guid, sceneNode);

                FireCreateSceneNodeEvent(sceneNode);
            }
        }
        /// <summary>
        /// Delete SC node from RootNode
        /// </summary>
        /// <param name="sceneNode">SceneNode to be delete</param>
        internal void RemoveSceneNode(SceneNode sceneNode)
        {
            if (IsContainSceneNode(sceneNode.Guid))
            {
                // The delete event fires while the node is still in the map, so handlers can still
                // look it up.
                FireDeleteSceneNodeEvent(sceneNode);
                sceneNodes.Remove(sceneNode.Guid);
            }
        }
        /// <summary>
        /// Delete The only one SceneNode by using the ID
        /// </summary>
        /// <param name="guid">The ID to locate the SceneNode</param>
        private void DeleteOneSceneNode(string guid)
        {
            if (IsContainSceneNode(guid))
            {
                // Destroy on the node is what actually removes it. This method never takes the
                // node out of the map directly.
                sceneNodes[guid].Destroy();
            }
        }
        #endregion
        #region Private Func
        private SceneNode PrivateCreateSceneNode(SceneNodeType type, string guid, string buildParam)
        {
            // When the type is Unknown, only the build param strings "Camera" or "Empty" are
            // recognised, compared without case. Any other value stays Unknown.
            SceneNode node = SceneNodeFactory.CreateSceneNode(type == SceneNodeType.Unknown ? ParseFromBuildParam(buildParam) : type);

            node.RootSceneNode = this;
            // A null or invalid guid leaves whatever guid the factory assigned.
            if (guid != null && SceneUtil.IsValidGuid(guid))
            {
                node.Guid = guid;
            }

            return node;
        }

        private SceneNodeType ParseFromBuildParam(string buildParam)
        {
            SceneNodeType type = SceneNodeType.Unknown;
            if (!string.IsNullOrEmpty(buildParam))
            {
                if (buildParam.Equals(SceneNodeType.Camera.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    type = SceneNodeType.Camera;
                }
                else if (buildParam.Equals(SceneNodeType.Empty.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    type = SceneNodeType.Empty;
                }
            }
            return type;
        }
        #endregion
        #region Get SceneNode

        /// <summary>
        /// Get All of SceneNode in SceneNode with the ID
        /// </summary>
        /// <param name="guid">The ID in SceneNode</param>
        public SceneNode GetSceneNode(string guid)
        {
            // The root answers for its own guid even though it is not stored in the map.
            if (guid == Guid)
            {
                return this;
            }

            if (IsContainSceneNode(guid))
            {
                return sceneNodes[guid];
            }

            return null;
        }

        /// <summary>
        /// Get all SceneNodes of the given type
        /// </summary>
        /// <param name="type">The type to look for</param>
        public List<SceneNode> GetSceneNodeByType(SceneNodeType type)
        {
            List<SceneNode> result = new List<SceneNode>();
            foreach (SceneNode node in sceneNodes.Values)
            {
                if (node.Type == type)
                {
                    result.Add(node);
                }
            }

            return result;
        }

        #endregion

        #region Get Or Delete Info Property

        /// <summary>
        /// Get the Info in the key
        /// </summary>
        /// <param name="key">The key to locate the info</param>
        public string GetInfo(string key)
        {
            if (key != null && infos.ContainsKey(key))
            {
                return infos[key];
            }

            // A missing or null key returns an empty string rather than null.
            return "";
        }

        /// <summary>
        /// Get the List of Infos
        /// </summary>
        /// <returns>info Dictionary,the key points to the info</returns>
        public Dictionary<string, string> GetInfos()
        {
            // This returns the live dictionary, so edits by the caller change the scene's infos.
            return infos;
        }

        /// <summary>
        /// Delete the info with the key
        /// </summary>
        /// <param name="key">The key to locate the info</param>
        public void DeleteInfo(string key)
        {
            if (infos.ContainsKey(key))
            {
                infos.Remove(key);
            }
        }
        #endregion
        internal bool IsContainSceneNode(string guid)
        {
            if (guid == null)
            {
                return false;
            }

            return sceneNodes.ContainsKey(guid);
        }

        #region Save Operations
        /// <summary>
        /// 目前使用这这个方法保存起来的3DP文件是不带缩略图。
        /// </summary>
        /// <param name="saveFinished"></param>
        public void SaveAs(ResourceInfoData resData, InternalLoadSaveEvent saveFinished = null, SceneNode sceneNode = null)
        {
            // The file is cached locally as <cache>/<Guid>.3dp. For example, a Guid of "abc" gives
            // ".../abc.3dp".
            string filename = GarreLor.ResFactory.Instance.GetCachePath(CachePath.File) + "/" + Guid + POSTFIX;
            List<string> resids = new List<string>();
            try
            {
                // With a node given, only that subtree is written and its child dependencies are
                // collected. Otherwise the whole scene is written with first-level node resources.
                if (sceneNode != null)
                {
                    SaveToLocalFile(filename, sceneNode, true);
                    resids = sceneNode.GetAllChildDependResourceIDs();
                    CollectLuaDependResIDS(ref resids);

                }
                else
                {
                    SaveToLocalFile(filename);
                    CollectFirstLevelSceneNodeResID(ref resids);
                    CollectLuaDependResIDS(ref resids);
                }


                var fileInfoData = new FileInfoData(filename,
                    ResPlatform.PC,
                    ResFileType.PLATFORM_FILE,
                    ResLod.NONE,
                    "",
                    ResTransfer.ResStyle.NONE);
                resData.SetDependResList(resids);
                ResTransferCompontent.Instance.CreateResource(fileInfoData,
                    resData.PreviewFile,
                    resData, resInfo =>
                    {
                        if (resInfo.IsSuccess)
                        {
                            // On success the new resource ID is stored in BuildParam. Save later
                            // requires this value.
                            BuildParam = resInfo.ResourceID;
                        }
                        else
                        {
                            Logger.LogWarning(resInfo.ErrorMsg);
                        }

                        FireSaveFinishedEvent(saveFinished, resInfo.IsSuccess);
                    }, false, "Org/nd/");
            }
            catch
            {
                if (saveFinished != null)
                {
                    saveFinished(null, false);
                }
            }
        }


        /// <summary>
        /// Save 是按照利用3DP 资源 id 将文件 put 到 ntd 上, 不创建图片。
        /// </summary>
        /// <param name="saveFinished"></param>
        public void Save(InternalLoadSaveEvent saveFinished = null)
        {
            // Save updates an existing resource, so SaveAs must have set BuildParam first.
            if (BuildParam == null)
            {
                Logger.LogWarning("Please Call SaveAs() to Create NDR Resource first!");
                FireSaveFinishedEvent(saveFinished, false);
                return;
            }

            string filename = GarreLor.ResFactory.Instance.GetCachePath(CachePath.File) + "/" + Guid + POSTFIX;

            SaveToLocalFile(filename);

            List<string> allDependResIDS = new List<string>();
            CollectFirstLevelSceneNodeResID(ref allDependResIDS);
            CollectLuaDependResIDS(ref allDependResIDS);

            List<FileInfoData> fileList = new List<FileInfoData>();
            FileInfoData fileInfo = new FileInfoData(filename,
                    ResPlatform.PC,
                    ResFileType.PLATFORM_FILE,
                    ResLod.NONE,
                    "",
                    ResTransfer.ResStyle.NONE);
            fileList.Add(fileInfo);

            ResTransferCompontent.Instance.GetResDetail(BuildParam,resourceData =>
            {
                // If the resource detail lookup fails, the save is reported as failed.
                if(resourceData.IsSuccess)
                {
                    resourceData.SetDependResList(allDependResIDS);
                    ResTransferCompontent.Instance.UpdateResource(BuildParam, fileList, resourceData, result =>
                    {
                        if(!result.IsSuccess)
                        {
                            Logger.LogWarning(result.ErrorMsg);
                        }
                        FireSaveFinishedEvent(saveFinished, result.IsSuccess);
                    }, "Org/nd");
                }
                else
                {
                    FireSaveFinishedEvent(saveFinished, false);
                }
            });

        }

        internal void SaveToLocalFile(string fileName, SceneNode node=null, bool IsNode=false)
        {
            if (IsNode)
            {
                new XmlFileWriter(node, fileName,false);
            }
            else
            {
                new XmlFileWriter(this, fileName);
            }
        }

        /// <summary>
        /// 3DP依赖的lua文件资源id收集。
        /// </summary>
        /// <param name="dependsIDs"></param>
        internal void CollectLuaDependResIDS(ref List<string> dependsIDs)
        {
            // Every preloaded Lua agent guid is added once, skipping empty and duplicate entries.
            foreach (var item in AgentSystemPreLoad.singleton.GetAll())
            {
                string tempStr = item.Value.guid;
                if (!string.IsNullOrEmpty(tempStr) && !dependsIDs.Contains(tempStr))
                {
                    dependsIDs.Add(tempStr);
                }
            }
        }
        /// <summary>
        /// 3DP依赖的 3DP 文件资源id 收集
        /// </summary>
        /// <param name="dependsIDs"></param>
        internal void CollectFirstLevelSceneNodeResID(ref List<string> dependsIDs)
        {
            // This only takes each node's own BuildParam, not nested dependencies, and keeps the
            // list free of duplicates.
            foreach (KeyValuePair<string, SceneNode> item in sceneNodes)
            {
                if (!string.IsNullOrEmpty(item.Value.BuildParam) && !dependsIDs.Contains(item.Value.BuildParam))
                {
                    dependsIDs.Add(item.Value.BuildParam);
                }
            }
        }

        #endregion
        protected override void ProtectedLoad(object data = null)
        {
            // BeginLoading clears all nodes and infos before the factory repopulates the scene.
            BeginLoading();
            if (!string.IsNullOrEmpty(buildParam))
            {
                SceneFactory.Instance.Load(buildParam, OnLoadFinished, OnLoadSceneProgress, this);
            }
        }

        internal void LoadFromLocalFile(string fileName, LoadMode mode)
        {
            BeginLoading();
            IsLoading = true;
            isSuccess = false;
            this.mode = mode;

            SceneFactory.Instance.LoadFromLocalFile(fileName,
                OnLoadFinished,
                OnLoadSceneProgress,
                this);
        }

        internal void LoadFromMemory(XmlDocument xmlDoc, LoadMode mode)
        {
            BeginLoading();
            IsLoading = true;
            isSuccess = false;
            this.mode = mode;

            SceneFactory.Instance.LoadFromMemory(xmlDoc,
                OnLoadFinished,
                OnLoadSceneProgress,
                this);
        }

        private void OnLoadSceneProgress(float prgresss)
        {
            Progress = prgresss;
        }
        /// <summary>
        /// The new object's name is re-applied after assignment so the RealObject setter cannot
        /// replace it.
        /// </summary>
        private void OnLoadFinished(bool isSuccess, GameObject obj)
        {
            if (isSuccess && RealObject != obj)
            {
                string name = obj.name;
                RealObject = obj;
                RealObject.name = name;
            }

            IsSuccess = isSuccess;
        }

        private void OnLoadSceneFinishedEvent(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public event InternalCreateEvent SceneNodeCreateEvent
        {
            add { SceneNodeCreateHandler += value; }
            remove { SceneNodeCreateHandler -= value; }
        }

        public event InternalDeleteEvent SceneNodeDeleteEvent
        {
            add { SceneNodeDeleteHandler += value; }
            remove { SceneNodeDeleteHandler -= value; }
        }

        public event InternalLoadSaveEvent SaveFinishedEvent
        {
            add { SaveFinishedHandler += value; }
            remove { SaveFinishedHandler -= value; }
        }

        public List<SceneNode> SceneNodes
        {
            // Each call returns a new list, so loops over it are not affected when nodes are added
            // or removed.
            get { return sceneNodes.Values.ToList(); }
        }

        public Dictionary<string, string> Infos
        {
            get { return infos; }
        }

        /// <summary>
        /// All children contains SceceNodes of SceneNodes and ChileGuidNodes
        /// </summary>
        public override List<SceneNode> Children
        {
            get
            {
                // This merges base children with ChildGuids that are present in the map, without
                // duplicates.
                List<SceneNode> children = base.Children;
                foreach (var guid in ChildGuids)
                {
                    if (IsContainSceneNode(guid))
                    {
                        SceneNode child = GetSceneNode(guid);
                        if (!children.Contains(child))
                        {
                            children.Add(child);
                        }
                    }
                }

                return children;
            }
        }

        #region Load and Unload
        public override void Load()
        {
            if (mode != LoadMode.Default)
            {
                mode = LoadMode.Default;
                // Copy3DP nodes are marked loaded immediately with no work.
                if (Type == SceneNodeType.Copy3DP)
                {
                    IsSuccess = true;
                }
                else
                {
                    IsLoading = true;
                    isSuccess = false;
                    // When modelBuildParam is set, the whole scene reloads from buildParam, which
                    // clears current nodes. Otherwise each node loads in place and the progress
                    // counters reset to the node count.
                    if (!string.IsNullOrEmpty(modelBuildParam))
                    {
                        ProtectedLoad();
                    }
                    else
                    {
                        if (loadSceneData != null)
                        {
                            loadSceneData.nodesReadAlready = 0;
                            loadSceneData.TotalNodesCount = SceneNodes.Count;
                        }
                        foreach (SceneNode node in SceneNodes)
                        {
                            node.Load();
                        }
                    }

                }
            }
        }

        public override void Unload()
        {
            // This only runs when the mode is not already Memory, so repeated calls unload once.
            if (mode != LoadMode.Memory)
            {
                mode = LoadMode.Memory;
                foreach (SceneNode node in SceneNodes)
                {
                    node.Unload();
                }
                base.Unload();
            }
        }

        private bool AllSceneNodesLoaded()
        {
            bool allLoaded = true;
            foreach (SceneNode node in sceneNodes.Values)
            {
                if (node.IsLoading)
                {
                    allLoaded = false;
                    break;
                }
            }

            return allLoaded;
        }

        private void BeginLoading()
        {
            // Children are destroyed, then the map is cleared, so nodes not reached by Children
            // are only dropped, not destroyed.
            foreach (SceneNode node in Children)
            {
                node.Destroy();
            }

            if (loadSceneData != null && loadSceneData.rootNode != null)
            {
                loadSceneData.rootNode.Destroy();
            }

            sceneNodes.Clear();
            infos.Clear();

            // A placeholder object stands in until OnLoadFinished swaps in the loaded one.
            RealObject = new GameObject("3DP Loading...");
            Progress = 0.0f;
        }
        #endregion

        #region Field

        private Dictionary<string, string> infos = new Dictionary<string, string>();

        private Dictionary<string, SceneNode> sceneNodes = new Dictionary<string, SceneNode>();

        private event InternalCreateEvent SceneNodeCreateHandler;
        private event InternalDeleteEvent SceneNodeDeleteHandler;
        private event InternalLoadSaveEvent SaveFinishedHandler;

        #endregion

        public override List<string> GetDependResourceIDs()
        {
            List<string> depends = new List<string>();

            if (buildParam != null)
            {
                depends.Add(buildParam);
            }

            foreach (SceneNode node in sceneNodes.Values)
            {
                if (node.GetDependResourceIDs() != null)
                {
                    // Union drops IDs repeated across nodes. GetDependResourceIDs is called twice
                    // per node.
                    depends = depends.Union(node.GetDependResourceIDs()).ToList();
                }
            }

            return depends;
        }

        public override void Destroy()
        {
            base.Destroy();
            if (loadSceneData != null && loadSceneData.rootNode != null)
            {
                loadSceneData.rootNode.Destroy();
            }

            // Handlers are cleared after destruction so delete events raised during base.Destroy
            // still reach subscribers.
            SceneNodeCreateHandler = null;
            SceneNodeDeleteHandler = null;
            SaveFinishedHandler = null;
        }

        private void FireCreateSceneNodeEvent(SceneNode sceneNode)
        {
            if (SceneNodeCreateHandler != null)
            {
                SceneNodeCreateHandler(sceneNode);
            }
        }

        private void FireDeleteSceneNodeEvent(SceneNode sceneNode)
        {
            if (SceneNodeDeleteHandler != null)
            {
                SceneNodeDeleteHandler(sceneNode);
            }
        }

        private void FireSaveFinishedEvent(InternalLoadSaveEvent saveFinished, bool isSuccess)
        {
            if (saveFinished != null)
            {
                saveFinished(this, isSuccess);
            }

            if (SaveFinishedHandler != null)
            {
                SaveFinishedHandler(this, isSuccess);
            }
        }
    }
}
