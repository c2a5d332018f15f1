/*
 * Serializes one scene node and, recursively, its children into an obj element. The element
 * carries the guid, build parameter, type, name, instance data strings and active flag. It then
 * gets a transform or rect-transform comp element, an optional Lua script comp, hierarchy Lua data
 * for custom-type nodes, and child obj elements for children still in the root scene.
 */
using System;
using CustomTypeInterface;
using System.Xml;
using UnityEngine;
using ActionSystemShell;


namespace SceneMgr
{
    class XmlSceneNodeDataWriter
    {
        public XmlElement element;
        
        public XmlSceneNodeDataWriter(SceneNode sceneNode, XmlDocument doc,bool isRoot = false)
        {
            element = doc.CreateElement("obj");
            element.SetAttribute("guid",sceneNode.Guid);
            // Roots and copies prefer the modelBuildParam and modelType that SceneFactory recorded
            // when the load finished.
            if (isRoot || sceneNode.Type == SceneNodeType.Copy3DP)//copy3dp前面已将根节点替换，可直接取
            {
                RootNode rootNode = sceneNode as RootNode;
                if (null != rootNode && null != rootNode.modelBuildParam)
                {
                    this.element.SetAttribute("buildParam", rootNode.modelBuildParam);
                    this.element.SetAttribute("type", SceneUtil.SceneNodeType2String(rootNode.modelType));
                }
                else
                {
                    // Other nodes refresh BuildParam from GetFactoryBuildParam before writing,
                    // which also updates the node itself.
                    sceneNode.BuildParam = sceneNode.GetFactoryBuildParam();
                    this.element.SetAttribute("buildParam", sceneNode.BuildParam);
                    this.element.SetAttribute("type", SceneUtil.SceneNodeType2String(sceneNode.Type));
                }
            }
            else
            {
                sceneNode.BuildParam = sceneNode.GetFactoryBuildParam();
                this.element.SetAttribute("buildParam", sceneNode.BuildParam);
                this.element.SetAttribute("type", SceneUtil.SceneNodeType2String(sceneNode.Type));
            }
            // RealObject has to exist here; name, active state and components are all read from
            // it.
            this.element.SetAttribute("name", sceneNode.RealObject.name);
            this.element.SetAttribute("ACData", sceneNode.InstData);
			this.element.SetAttribute("factoryInstData",sceneNode.FactoryInstData);
			this.element.SetAttribute("customInstData",sceneNode.CustomInstData);

			// bool.ToString writes "True" or "False".
			this.element.SetAttribute("isActive", sceneNode.RealObject.activeSelf.ToString());

            GameObject node = sceneNode.RealObject;
            // RectTransform derives from Transform, so it is checked first to get the richer
            // writer; every GameObject has a Transform, so one of the two branches always runs.
            if (node.GetComponent<RectTransform>() != null)
            {
                var xml_rectTransformWriter = new XmlRectTranformWriter(node.GetComponent<RectTransform>() as RectTransform, doc);
                element.AppendChild(xml_rectTransformWriter.element);
            }
            else if (node.GetComponent<Transform>() != null)
            {
                var xml_transformWriter = new XmlTransformWriter(node.GetComponent<Transform>() as Transform, doc);
                element.AppendChild(xml_transformWriter.element);
            }
            // Since | binds tighter than &&, this reads binder present && (not Link3DP | isRoot):
            // a Link3DP child's script is skipped and a root's is written.
            if (node.GetComponent<AgentScriptBinder>() != null && !(sceneNode.Type == SceneNodeType.Link3DP) | isRoot)
            {
                var xml_luaWriter = new XmlLuaScriptWriter(node.GetComponent<AgentScriptBinder>() as AgentScriptBinder, doc);
                element.AppendChild(xml_luaWriter.element);
            }
            if (sceneNode is CustomTypeNode)
            {
                IHierarchy hierarchyRoot = (sceneNode as CustomTypeNode).HierarchyRoot;
                if (hierarchyRoot != null)
                {
                    // The hierarchy writer is given the parent element along with the document.
                    var xml_lua = new XmlHierarchyLuaScriptWriter(hierarchyRoot,doc,element);
                }
            }
            foreach(SceneNode node2 in sceneNode.Children)
            {
                // Children missing from the root scene's node set are not saved; saved children
                // are written with isRoot false.
                if (sceneNode.RootSceneNode.IsContainSceneNode(node2.Guid))
                {
                    var xml_nodeChild = new XmlSceneNodeDataWriter(node2, doc);
                    element.AppendChild(xml_nodeChild.element);                
                }
            }
        }
    }
}
