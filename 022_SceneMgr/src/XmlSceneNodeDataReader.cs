/*
 * Turns one "obj" XML element into a SceneNode in the scene being loaded and fills it in from the
 * element's attributes and children. The constructor creates the node and routes its LoadFinished
 * and ProgressUpdated events to SceneFactory with the shared loadSceneData. Read then loads the
 * node according to its type, and OnSelfLoadFinished applies the name, instance data, active state
 * and components, builds child "obj" elements recursively, and binds scripts to "hierarchyitem"
 * entries. A child reader is constructed and parented before its Read runs.
 */
using System;
using System.Xml;
using CustomTypeInterface;
using ResTransfer;
using UnityEngine;

namespace SceneMgr
{
    class XmlSceneNodeDataReader
    {
        public SceneNode Node;

        XmlElement element;
        RootNode scene;
        /// <summary>
        /// Set only when the caller passes true and the element's type is Link3DP or Copy3DP; root
        /// requests for other types are treated as ordinary nodes.
        /// </summary>
        bool isRoot = false;
        SceneFactory.LoadSceneData loadSceneData;

        public XmlSceneNodeDataReader(XmlElement element, SceneFactory.LoadSceneData loadSceneData, bool isRoot = false)
        {
            this.element = element;
            scene = loadSceneData.scene;
            this.loadSceneData = loadSceneData;
            SceneNodeType type = SceneNodeType.Unknown;
            if (this.element.HasAttribute("type"))
            {
                type = SceneUtil.String2SceneNodeType(this.element.GetAttribute("type"));
            }
            if (isRoot)
            {
                if (type == SceneNodeType.Link3DP || type == SceneNodeType.Copy3DP)
                {
                    this.isRoot = isRoot;
                }
            }
            string guid = "";
            // Inside a Copy3DP scene, stored guids are ignored and an empty guid is passed, so the
            // guid choice is left to CreateSceneNode.
            if (this.element.HasAttribute("guid") && scene.Type != SceneNodeType.Copy3DP)
            {
                guid = this.element.GetAttribute("guid");
            }
            Node = scene.CreateSceneNode(type, guid);
            Node.LoadFinished += delegate (SceneNode node, bool isSucess)
            {
                SceneFactory.Instance.SceneNodeLoadFinished(node, isSucess, loadSceneData);
            };
            Node.ProgressUpdated += delegate (SceneNode nodes)
            {
                SceneFactory.Instance.SceneNodeProgressUpdated(nodes, loadSceneData);
            };
        }

        public void Read()
        {
            // A root reader skips Load entirely: it applies its attributes and children at once
            // and marks the node complete.
            if (isRoot)
            {
                OnSelfLoadFinished(Node, true);
                Node.Progress = 1f;
                Node.IsSuccess = true;
                return;
            }
            string buildparam = "";
            if (element.HasAttribute("buildParam"))
            {
                buildparam = element.GetAttribute("buildParam");
            }
            //文件结构完整保存到包中再读取时，所有的BUILDPARAM都是Guid格式，无须在单独导入Res
            //对于GUI和引入包，有自己的LOAD机制，其他类型的Node节点直接从Res中读取
            if (Node.Type != SceneNodeType.GUI && Node.Type != SceneNodeType.Link3DP && Node.Type != SceneNodeType.Copy3DP)
            {
                // Ordinary types apply their attributes right after Load returns. If Load has
                // produced no RealObject by then, OnSelfLoadFinished applies nothing.
                Node.Load(buildparam, scene.mode);
                OnSelfLoadFinished(Node, true);
            }
            else
            {
                if (Node.Type != SceneNodeType.Copy3DP)
                {
                    // GUI and Link3DP nodes wait for their own LoadFinished; OnSelfLoadFinished
                    // removes itself at its end.
                    Node.LoadFinished += OnSelfLoadFinished;
                    Node.Load(buildparam, scene.mode);
                }
                else
                {
                    // Copy3DP nodes only record the build parameter and are not loaded here.
                    Node.BuildParam = buildparam;
                    OnSelfLoadFinished(Node, true);
                    Node.IsSuccess = true;
                }
            }
        }

        void OnSelfLoadFinished(SceneNode self, bool isSuccess)
        {
            // Without an object, nothing is applied, including the child elements.
            if (Node.RealObject == null)
            {
                return;
            }
            if (element.HasAttribute("name"))
            {
                Node.RealObject.name = element.GetAttribute("name");
            }
            if (element.HasAttribute("instData"))
            {
                Node.propertyData.ACProperty.InstDataDeserialization(element.GetAttribute("instData"));
            }
            if (element.HasAttribute("ACData"))
            {
                Node.InstData = element.GetAttribute("ACData");
            }
            if (element.HasAttribute("factoryInstData"))
            {
                Node.FactoryInstData = element.GetAttribute("factoryInstData");
            }
            if (element.HasAttribute("customInstData"))
            {
                Node.CustomInstData = element.GetAttribute("customInstData");
            }
            if (element.HasAttribute("isActive"))
            {
                // Only the exact text "True" activates the object; any other value, such as
                // "true", deactivates it.
                if (element.GetAttribute("isActive") == "True")
                {
                    Node.RealObject.SetActive(true);
                }
                else
                {
                    Node.RealObject.SetActive(false);
                }
            }
            foreach (XmlElement i in element.ChildNodes)
            {
                if (i.Name == "comp")
                {
                    switch (i.GetAttribute("type"))
                    {
                        case "transform":
                            //新版读取的transform方式
                            new XmlTransformReader(i, self.RealObject);
                            break;
                        case "lua":
                            //copy3dp资源导入时，已经带上脚本，无需重复绑定
                            if (scene.Type == SceneNodeType.Copy3DP)
                                continue;
                            self.luaScript = i.GetAttribute("src");
                            new XmlLuaScriptReader(i, self.RealObject);
                            break;
                        case "recttransform":
                            //新版读取的transform方式
                            new XmlRectTransformReader(i, self.RealObject);
                            break;
                     }

                }
                else if (i.Name == "obj")
                {
                    // Child readers are built without isRoot, so the Node comparison decides
                    // whether parenting happens. Each child is parented to the load's root object,
                    // then to this node's object, and, when this node is the load root, also to
                    // the scene object.
                    var reader = new XmlSceneNodeDataReader(i, loadSceneData);
                    if (!reader.isRoot && reader.Node != loadSceneData.rootNode)
                    {
                        scene.SetHierarchy(loadSceneData.rootNode.RealObject, reader.Node, true, true);
                        scene.SetHierarchy(Node.RealObject, reader.Node, true, false);
                        if (Node == loadSceneData.rootNode)
                        {
                           scene.SetHierarchy(loadSceneData.scene.RealObject, reader.Node, true, false);
                        }
                    } 
                    // Read runs after parenting, so readers that use obj.transform.parent, such as
                    // XmlRectTransformReader, see the final parent.
                    reader.Read();
                }
                else if (i.Name == "hierarchyitem")
                {
                    string itemID = "";
                    if (i.HasAttribute("itemID"))
                    {
                        itemID = i.GetAttribute("itemID");
                        // The null-conditional chain turns a missing HierarchyRoot or a missing
                        // item into null, which leads to the warning below.
                        GameObject obj = Node.HierarchyRoot?.GetItem(itemID)?.RealObject;
                        if (obj!=null)
                        {
                            new XmlLuaScriptReader(i, obj);
                        }
                        else
                        {
                            Logger.LogWarning(string.Format("无法根据层级节点的guid找到GameObject:{0}", itemID));
                        }
                    }
                }
            }
            // Removing a handler that was never added has no effect, so this line also runs
            // harmlessly on the paths that call this method directly.
            Node.LoadFinished -= OnSelfLoadFinished;
        }
    }
}
