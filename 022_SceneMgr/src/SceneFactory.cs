/*
 * Turns a scene description in XML into a loaded RootNode, taking the XML from a downloaded
 * resource, a local file or an XmlDocument already in memory. Each entry point copies the
 * top-level info and sequence entries into the root node and counts the obj elements to know how
 * many completions to expect. It then stores the callbacks and counters in a LoadSceneData
 * attached to the root node and starts an XmlSceneNodeDataReader on the document. Nodes report
 * back through SceneNodeLoadFinished and SceneNodeProgressUpdated, and loadFinished fires once the
 * count is reached. One shared instance serves all loads, while per-load state lives in
 * LoadSceneData.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using GarreLor;

namespace SceneMgr
{
    class SceneFactory
    {
        private static readonly object locker = new object();
        /// <summary>
        /// volatile pairs with the lock in Instance so the double-checked creation publishes a
        /// fully built object and at most one instance is created.
        /// </summary>
        private static volatile SceneFactory instance = null;

        #region Public Method
        public static SceneFactory Instance
        {
            get
            {
                if (null == instance)
                {
                    lock (locker)
                    {
                        if (null == instance)
                        {
                            instance = new SceneFactory();
                        }
                    }
                }
                return instance;
            }
        }

        public void Load(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress,object data = null)
        {
            // data is expected to be the RootNode being loaded; it receives the infos and the
            // LoadSceneData.
            var rootSceneNode = data as RootNode;
            // Download progress is discarded, so callers see progress only from the scene nodes
            // through SceneNodeProgressUpdated.
            ResFactory.Instance.GetAssetFile(buildParam, (downloadData) =>
                 {
                     if (string.IsNullOrEmpty(downloadData.Error))
                     {
                         LoadSceneData loadSceneData = new LoadSceneData();
                         XmlElement xmlElement = XmlFileRead(downloadData.LocalPath);
                         if (null != xmlElement)
                         {
                             ReadInfos(xmlElement, rootSceneNode);
                             // The +1 counts the document element itself, which becomes the
                             // reader's root node: a root holding two obj children, one of which
                             // has its own obj child, gives 3 + 1 = 4 expected completions.
                             loadSceneData.TotalNodesCount = GetAllSceneNodeCount(xmlElement) + 1;
                             loadSceneData.loadFinished = loadFinished;
                             loadSceneData.loadProgress = loadProgress;
                             loadSceneData.scene = rootSceneNode;

                             rootSceneNode.loadSceneData = loadSceneData;
                             var reader = new XmlSceneNodeDataReader(xmlElement,loadSceneData,true);
                             // rootNode must be set before Read, because SceneNodeLoadFinished
                             // compares each reporting node with it.
                             loadSceneData.rootNode = reader.Node;
                             reader.Read();
                         }
                         else
                         {
                             loadFinished.Invoke(false, null);
                         }
                     }
                     else
                     {
                         // On download failure loadFinished reports failure, which clears
                         // IsSuccess once.
                         Logger.LogWarning(string.Format("Load Failed!") + string.Format(" Type: {0}, ResID: {1}", rootSceneNode.Type, rootSceneNode.BuildParam));
                         loadFinished.Invoke(false, null);
                     }
                 }, (progress) =>
                 {
                 },false, "CONFIG_FILE");
        }

        public string GetBuildParam(GameObject obj)
        {
            // Both helpers resolve the scene node that owns obj and answer from it;
            // FindSceneNode's result is used without a null check.
            return SceneUtil.FindSceneNode(obj).BuildParam;
        }

        public List<string> GetDependResourceIDs(GameObject obj)
        {
            return SceneUtil.FindSceneNode(obj).GetAllChildDependResourceIDs();
        }

        #endregion Public Method
        #region Internal Method
        internal void LoadFromLocalFile(string fileName, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data = null)
        {
            var rootSceneNode = data as RootNode;
            LoadSceneData loadSceneData = new LoadSceneData();
            // Same steps as Load for a file already on disk; a null element from XmlFileRead
            // reports failure.
            XmlElement xmlElement = XmlFileRead(fileName);
            if (null != xmlElement)
            {
                ReadInfos(xmlElement, rootSceneNode);
                loadSceneData.TotalNodesCount = GetAllSceneNodeCount(xmlElement)+1;
                loadSceneData.loadFinished = loadFinished;
                loadSceneData.loadProgress = loadProgress;
                loadSceneData.scene = rootSceneNode;

                rootSceneNode.loadSceneData = loadSceneData;
                var reader = new XmlSceneNodeDataReader(xmlElement, loadSceneData,true);
                loadSceneData.rootNode = reader.Node;
                reader.Read();
            }
            else
            {
                loadFinished.Invoke(false, null);
            }
        }

        internal void LoadFromMemory(XmlDocument xmlDoc, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data = null)
        {
            var rootSceneNode = data as RootNode;
            LoadSceneData loadSceneData = new LoadSceneData();
            // Unlike the other entry points, a missing document element here invokes no callback.
            XmlElement xmlElement = xmlDoc.DocumentElement;
            if (null != xmlElement)
            {
                ReadInfos(xmlElement, rootSceneNode);
                loadSceneData.TotalNodesCount = GetAllSceneNodeCount(xmlElement)+1;
                loadSceneData.loadFinished = loadFinished;
                loadSceneData.loadProgress = loadProgress;
                loadSceneData.scene = rootSceneNode;

                rootSceneNode.loadSceneData = loadSceneData;
                var reader = new XmlSceneNodeDataReader(xmlElement, loadSceneData,true);
                loadSceneData.rootNode = reader.Node;
                reader.Read();
            }
        }

        internal void SceneNodeLoadFinished(SceneNode sceneNode, bool isSuccess, LoadSceneData loadSceneData = null)
        {
            // Reports arriving after the scene stopped loading, or from nodes no longer in it, are
            // dropped without counting; loadSceneData must be passed despite its null default.
            if (!loadSceneData.scene.IsLoading || !loadSceneData.scene.IsContainSceneNode(sceneNode.Guid))
            {
                return;
            }
            if(!isSuccess)
            {
                // A failed node is unloaded but still counts toward TotalNodesCount, so the load
                // can finish.
                sceneNode.Unload();
                loadSceneData.anyNodeFailed = true;
            }
            if(sceneNode == loadSceneData.rootNode)
            {
                loadSceneData.scene.RemoveSceneNode(sceneNode);
            }
            loadSceneData.nodesReadAlready++;
            if (loadSceneData.nodesReadAlready == loadSceneData.TotalNodesCount)
            {
                // Resetting the counter and clearing the root's children happen before
                // loadFinished is invoked.
                loadSceneData.nodesReadAlready = 0;
                loadSceneData.rootNode.ClearChilds();
                // For a scene root that is neither a 3DP link nor a copy, its build parameter and
                // type are kept as modelBuildParam and modelType, which XmlSceneNodeDataWriter
                // writes back for root nodes.
                if (loadSceneData.rootNode.Type != SceneNodeType.Link3DP && loadSceneData.rootNode.Type != SceneNodeType.Copy3DP)
                {
                    loadSceneData.scene.modelBuildParam = loadSceneData.rootNode.BuildParam;
                    loadSceneData.scene.modelType = loadSceneData.rootNode.Type;
                }
                if (loadSceneData.scene.Type == SceneNodeType.Copy3DP)//拷贝3dp/copy3dp其实是父节点，根节点是link
                {
                    // Every node is moved from the scene to the scene's own RootSceneNode and
                    // given the IsSuccess of the node whose report completed the count.
                    foreach (var node in loadSceneData.scene.SceneNodes)
                    {
                        loadSceneData.scene.RemoveSceneNode(node);
                        loadSceneData.scene.RootSceneNode.AddSceneNode(node);
                        node.IsSuccess = sceneNode.IsSuccess;
                    }
                }
                // The root node's RealObject is passed to loadFinished even when some node failed.
                var obj = loadSceneData.rootNode.RealObject;
                // The overall result is whether every node succeeded.
                var allSucceeded = !loadSceneData.anyNodeFailed;
                loadSceneData.anyNodeFailed = false;
                loadSceneData.loadFinished.Invoke(allSucceeded, obj);
            }
        }

        internal void SceneNodeProgressUpdated(SceneNode sceneNode, LoadSceneData loadSceneNode = null)
        {
            // Progress is the sum of each node's Progress still in the scene divided by
            // TotalNodesCount: with a total of 4, three nodes at 1.0 and one at 0.5 give 0.875.
            var sceneNodeDescriptor = loadSceneNode.scene;
            if (!sceneNodeDescriptor.IsLoading)
            {
                return;
            }
            float progress = 0.0f;
            foreach (var node in sceneNodeDescriptor.SceneNodes)
            {
                progress += node.Progress / loadSceneNode.TotalNodesCount;
            }
            loadSceneNode.loadProgress.Invoke(progress);
        }
        #endregion Internal Method

        #region Private Method
        private void ReadInfos(XmlElement xmlElement, RootNode rootNode)
        {
            foreach (XmlNode childXmlNode in xmlElement.ChildNodes)
            {
                var childXmlElement = childXmlNode as XmlElement;
                if (childXmlElement != null)
                {
                    // Only direct children of the document element are read; a missing key or
                    // content attribute is read as an empty string.
                    if (childXmlElement.Name == "info" || childXmlElement.Name == "sequence")
                    {
                        //工程文件infos兼容接口
                        string key = childXmlElement.GetAttribute("key");
                        string content = childXmlElement.GetAttribute("content");
                        rootNode.SetInfo(key, content);
                    }
                }
            }
        }

        private int GetAllSceneNodeCount(XmlElement xmlElement)
        {
            int count = 0;

            if (null != xmlElement)
            {
                foreach (XmlNode childXmlNode in xmlElement.ChildNodes)
                {
                    var childXmlElement = childXmlNode as XmlElement;
                    // Counts obj elements recursively, but only through obj parents: an obj nested
                    // inside some other element is not counted.
                    if (childXmlElement != null && childXmlElement.Name == "obj")
                    {
                        count++;
                        count += GetAllSceneNodeCount(childXmlElement);
                    }
                }
            }
            return count;
        }

        private XmlElement XmlFileRead(string fileName)
        {
            try
            {
                XmlDocument xmlDoc = null;
                if (System.IO.File.Exists(fileName))
                {
                    xmlDoc = new XmlDocument();
                    // With no resolver, external entities and DTDs the file refers to are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(fileName);
                }
                // A missing file leaves xmlDoc null, so reading DocumentElement throws and the
                // catch returns null, the same as for unparsable XML.
                return xmlDoc.DocumentElement;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("加载3dp失败");
                return null;
            }
        }
        #endregion Private Method

        #region Internal Class For Single Scene Data
        /// <summary>
        /// Per-load state shared by the entry points, the reader and the two completion methods;
        /// nodesReadAlready counts up to TotalNodesCount and anyNodeFailed records any failure
        /// along the way.
        /// </summary>
        internal class LoadSceneData
        {
            public Action<bool, GameObject> loadFinished;
            public Action<float> loadProgress;

            public int nodesReadAlready;
            public bool anyNodeFailed;
            public int TotalNodesCount;
            public RootNode scene;
            public SceneNode rootNode;
        }
        #endregion Internal Class For Single Scene Data
    }
}
