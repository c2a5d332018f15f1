/*
 * Applies component data from an XML element to a GameObject. The base class keeps the element and
 * splits comma-separated lists, and each subclass does all its work in its constructor, so
 * creating one applies the data at once. XmlLuaScriptReader replaces any AgentScriptBinder with
 * one bound to the element's src attribute. XmlRectTransformReader copies anchors, pivot,
 * position, size, rotation and scale onto the object's RectTransform.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;
using ActionSystemShell;

namespace SceneMgr
{
    /// <summary>
    /// obj is not stored here; subclasses use it only inside their own constructors.
    /// </summary>
    abstract class XmlComponentDataReader
    {
        protected XmlElement element;
        public XmlComponentDataReader(XmlElement element, GameObject obj)
        {
            this.element = element;
        }

        /// <summary>
        /// Empty entries are dropped, so "1,,2" yields two parts. Null or empty input returns null
        /// rather than an empty array.
        /// </summary>
        public string[] AnalysisString(string component)
        {
            if (!string.IsNullOrEmpty(component))
                return component.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return null;
        }

    }

    class XmlLuaScriptReader : XmlComponentDataReader
    {
        public XmlLuaScriptReader(XmlElement element, GameObject obj) : base(element, obj)
        {
            // Unity's Destroy is deferred to the end of the frame, so the old binder still exists
            // when AddBinder attaches the new one.
            if (obj.GetComponent<AgentScriptBinder>() != null)
            {
                GameObject.Destroy(obj.GetComponent<AgentScriptBinder>());
            }
            string Src = element.GetAttribute("src");
            AgentScriptBinder.AddBinder(obj, Src);
        }
    }

    class XmlRectTransformReader : XmlComponentDataReader
    {
        public XmlRectTransformReader(XmlElement element, GameObject obj) : base(element, obj)
        {
            // Objects without a RectTransform are left unchanged.
            if (obj.GetComponent<RectTransform>() == null)
                return;
            RectTransform selfRect = obj.GetComponent<RectTransform>();

            string _anchormax = element.GetAttribute("anchormax");
            string[] anchormax = AnalysisString(_anchormax);
            // A missing attribute makes the array null and this throws; values parse with the
            // invariant culture.
            if (anchormax.Length == 2)
            {
                selfRect.anchorMax = new Vector2(float.Parse(anchormax[0], CultureInfo.InvariantCulture), float.Parse(anchormax[1], CultureInfo.InvariantCulture));
            }

            string _anchormin = element.GetAttribute("anchormin");
            string[] anchormix = AnalysisString(_anchormin);
            if (anchormix.Length == 2)
            {
                selfRect.anchorMin = new Vector2(float.Parse(anchormix[0], CultureInfo.InvariantCulture), float.Parse(anchormix[1], CultureInfo.InvariantCulture));
            }
            string _pivot = element.GetAttribute("pivot");
            string[] pivot = AnalysisString(_pivot);
            if (pivot.Length == 2)
            {
                selfRect.pivot = new Vector2(float.Parse(pivot[0], CultureInfo.InvariantCulture), float.Parse(pivot[1], CultureInfo.InvariantCulture));
            }
            string _pos = element.GetAttribute("position");
            string[] pos = AnalysisString(_pos);
            if (pos.Length == 3)
            {
                // Position and rotation are set in world space through transform, while anchors,
                // pivot and sizeDelta are RectTransform layout values. A list with the wrong count
                // is skipped; for example, a position with only two numbers changes nothing.
                selfRect.transform.position = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
            }
            string _sizedelta = element.GetAttribute("sizedelta");
            string[] sizedelta = AnalysisString(_sizedelta);
            if (sizedelta.Length == 2)
            {
                selfRect.sizeDelta = new Vector2(float.Parse(sizedelta[0], CultureInfo.InvariantCulture), float.Parse(sizedelta[1], CultureInfo.InvariantCulture));
            }
            string _rot = element.GetAttribute("rotation");
            string[] rotation = AnalysisString(_rot);
            if (rotation.Length == 4)
            {
                // The four numbers are read in Quaternion constructor order: x, y, z, w.
                selfRect.transform.rotation = new Quaternion(float.Parse(rotation[0], CultureInfo.InvariantCulture), float.Parse(rotation[1], CultureInfo.InvariantCulture), float.Parse(rotation[2], CultureInfo.InvariantCulture), float.Parse(rotation[3], CultureInfo.InvariantCulture));
            }
            // The object is detached before localScale is set and reattached afterwards. With no
            // parent, localScale equals world scale, so the stored numbers act as a world scale.
            // SetParent keeps world transforms by default, so the local scale is recomputed
            // against the parent on reattach.
            Transform parent = obj.transform.parent;
            obj.transform.SetParent(null);
            string _scale = element.GetAttribute("scale");
            string[] scale = AnalysisString(_scale);
            if (scale.Length == 3)
            {
                selfRect.localScale = new Vector3(float.Parse(scale[0], CultureInfo.InvariantCulture), float.Parse(scale[1], CultureInfo.InvariantCulture), float.Parse(scale[2], CultureInfo.InvariantCulture));
            }
            obj.transform.SetParent(parent);
        }
    }
}
