/*
 * Serializes a RectTransform into a comp element of type recttransform, holding world position,
 * world rotation and lossy scale plus anchors, pivot and size delta as comma-separated numbers.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace SceneMgr
{
    class XmlRectTranformWriter : XmlComponentDataWriter
    {
        public XmlRectTranformWriter(RectTransform rectTransform, XmlDocument doc)
            : base(rectTransform,doc)
        {
            // Vectors become comma-joined numbers in the invariant culture, so position (1.5, 0,
            // -2) is written as "1.5,0,-2" in any locale; rotation is the raw quaternion in
            // x,y,z,w order.
            string posStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",rectTransform.position.x, rectTransform.position.y, rectTransform.position.z);
            string rotationStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", rectTransform.rotation.x, rectTransform.rotation.y, rectTransform.rotation.z, rectTransform.rotation.w);
            // lossyScale is the world scale, not localScale; XmlTransformReader restores such a
            // value by applying it while the object is detached from its parent.
            string scaleStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", rectTransform.lossyScale.x, rectTransform.lossyScale.y, rectTransform.lossyScale.z);

            // The 2D layout values are written with two components each, matching their Vector2
            // types.
            string anchorMax = string.Format(CultureInfo.InvariantCulture, "{0},{1}", rectTransform.anchorMax.x, rectTransform.anchorMax.y);
            string anchorMin = string.Format(CultureInfo.InvariantCulture, "{0},{1}", rectTransform.anchorMin.x, rectTransform.anchorMin.y);
            string pivot = string.Format(CultureInfo.InvariantCulture, "{0},{1}", rectTransform.pivot.x, rectTransform.pivot.y);
            string sizedelta = string.Format(CultureInfo.InvariantCulture, "{0},{1}", rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);


            element.SetAttribute("type", "recttransform");
            element.SetAttribute("position", posStr);
            element.SetAttribute("rotation", rotationStr);
            element.SetAttribute("scale", scaleStr);
            element.SetAttribute("anchormax", anchorMax);
            element.SetAttribute("anchormin", anchorMin);
            element.SetAttribute("pivot", pivot);
            element.SetAttribute("sizedelta", sizedelta);
        }
    }
}
