/*
 * Base for component writers: each starts with an empty comp element that subclasses fill with
 * attributes.
 */
using System.Xml;
using UnityEngine;

namespace SceneMgr
{
    abstract class XmlComponentDataWriter
    {
        public XmlElement element;
        public XmlComponentDataWriter(Component obj, XmlDocument doc)
        {
            element = doc.CreateElement("comp");
        }
    }
}
