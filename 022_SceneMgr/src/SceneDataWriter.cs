/*
 * Writes a scene node tree out as XML. XmlFileWriter and XmlMemoryWriter do all their work in
 * their constructors. Each hands the node to the XmlSceneDataWriter base and calls its Write: the
 * first into a fresh document that is then saved to the given path, the second into a document the
 * caller supplies. CharactersStatement supplies the element and attribute names, and
 * XmlHierarchyLuaScriptWriter records which hierarchy items carry a Lua script binder.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Xml;

using ActionSystemShell;

using Tomato;

using ResTransfer;

namespace SceneMgr
{
    /// <summary>
    /// Element and attribute names for scene XML, kept as constants so every writer uses the same
    /// spelling for each.
    /// </summary>
    internal class CharactersStatement
    {
        public const string _3DP = "_3dp";
        public const string KEY = "key";
        public const string CONTENT = "content";
        public const string INFO = "info";
        public const string OBJ = "obj";
        public const string TYPE = "type";
        public const string SRC = "src";
        public const string POSITION = "position";
        public const string ROTATION = "rotation";
        public const string SCALE = "scale";
        public const string GUID = "guid";
        public const string RESID = "resID";
        public const string IsActive = "isActive";
        public const string NAME = "name";
        public const string COMP = "comp";
        public const string LUA = "lua";
        public const string TRANSFORM = "transform";
        public const string SEQ = "seq";
		public const string OLDSEQ = "sequence";
        public const string BUILDPARAM = "buildParam";
        public const string RECTTRANSFORM = "recttransform";
        public const string ANCHORMAX = "anchormax";
        public const string ANCHORMIN = "anchormin";
        public const string SIZEDELTA = "sizedelta";
        public const string PIVOT = "pivot";
        public const string HANG = "hang";
        public const string PARENT = "parent";
        public const string INSTDATA = "instData";
        public const string ACDATA = "ACData";
        public const string FACTORYINSTDATA = "factoryInstData";
        public const string CUSTOMINSTDATA = "customInstData";//用户自定义instanceData
        public const string HIERARCHYITEM = "hierarchyitem"; //UE系统生成的hierarchy items
        public const string HIERARCHYITEMID = "itemID"; //与UE hierarchy item 对应的ID
    }

    /// <summary>
    /// Only SceneNode need to be saved as File.
    /// So the scene needs to implement the interface.
    /// </summary>
    internal class XmlFileWriter : XmlSceneDataWriter
    {
        /// <summary>
        /// IsRoot is passed straight to Write; RootNode.SaveToLocalFile passes false when saving
        /// one chosen node instead of the whole root.
        /// </summary>
        public XmlFileWriter(SceneNode scene, string fileName, bool IsRoot = true)
            : base(scene)
        {
            XmlDocument doc = new XmlDocument();
            Write(doc,IsRoot);
            // XmlDocument.Save replaces any file already at fileName, so saving again under the
            // same name overwrites the earlier output.
            doc.Save(fileName);
        }
    }

    internal class XmlMemoryWriter : XmlSceneDataWriter
    {
        public XmlMemoryWriter(SceneNode scene, XmlDocument xmlDoc) : base(scene)
        {
            // A null document is skipped, so nothing is written and no exception is raised.
            if (xmlDoc != null)
            {
                Write(xmlDoc, true);
            }
        }
    }

    internal class XmlHierarchyLuaScriptWriter
    {
        public XmlHierarchyLuaScriptWriter(CustomTypeInterface.IHierarchy hierarchyRoot, XmlDocument doc, XmlElement parent)
        {
            SaveData(hierarchyRoot.Children, doc, parent);
        }

        /// <summary>
        /// Walks the items depth-first, and an item without a binder is still searched for
        /// children. Every match, however deep, is appended to the same parent, so the output is
        /// one flat list and depth is not recorded.
        /// </summary>
        private void SaveData(List<CustomTypeInterface.IHierarchyItem> items, XmlDocument doc, XmlElement parent)
        {
            foreach (var item in items)
            {
                var agentScriptBinder = item.RealObject.GetComponent<AgentScriptBinder>();
                if (agentScriptBinder != null)
                {
                    var element = doc.CreateElement(CharactersStatement.HIERARCHYITEM);
                    element.SetAttribute(CharactersStatement.HIERARCHYITEMID, item.Guid);
                    element.SetAttribute(CharactersStatement.SRC, agentScriptBinder.luaScript);
                    parent.AppendChild(element);
                }
                if (item.Children != null)
                    SaveData(item.Children, doc, parent);
            }
        }
    }

}
