/*
 * Base for writing a whole scene: Write serializes the held node tree as the document's root obj
 * element and, for a root, adds its info entries as children.
 */
using System.Xml;
using System.Xml.XPath;
using Newtonsoft.Json;

namespace SceneMgr
{
    abstract class XmlSceneDataWriter
    {
        private SceneNode Node;

        public XmlSceneDataWriter(SceneNode scene)
        {
            Node = scene;
        }

        protected void Write(XmlDocument doc, bool IsRoot = true)
	    {
            var xml_sceneNode = new XmlSceneNodeDataWriter(Node,doc, true);
			if (IsRoot)
			{
		        // With IsRoot true, Node must be a RootNode, since SaveInfo reads Infos from the
		        // cast.
		        SaveInfo(Node, doc, xml_sceneNode.element);
			}
            // An XmlDocument takes only one document element, so Write can run once per document.
            doc.AppendChild(xml_sceneNode.element);
        }

        private void SaveInfo(SceneNode node, XmlDocument doc, XmlElement element)
        {
            RootNode rootNode = node as RootNode;
            foreach (var pair in rootNode.Infos)
            {
                XmlElement infoElement = doc.CreateElement("info");
                infoElement.SetAttribute("key", pair.Key);
                infoElement.SetAttribute("content", pair.Value);
                element.AppendChild(infoElement);
            }
        }

    }
}
