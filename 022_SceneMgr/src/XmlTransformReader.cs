/*
 * Applies a transform comp element to a GameObject, reversing XmlTransformWriter: position and
 * rotation are set in world space, and scale is applied as world scale. Each attribute is
 * optional. A value with the wrong number of parts is ignored, and a part that is not a number
 * makes float.Parse throw.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Xml;
using SceneMgr;

namespace SceneMgr
{
    class XmlTransformReader : XmlComponentDataReader
    {
        public XmlTransformReader(XmlElement element, GameObject obj)
            : base(element,obj)
        {
            string posStr = element.GetAttribute("position");
            if (!string.IsNullOrEmpty(posStr))
            {
                // Empty parts are dropped before counting, so "1,,2,3" still gives three values.
                string[] posSection = posStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (posSection.Length == 3)
                {
                    obj.transform.position = new Vector3(float.Parse(posSection[0], CultureInfo.InvariantCulture), float.Parse(posSection[1], CultureInfo.InvariantCulture), float.Parse(posSection[2], CultureInfo.InvariantCulture));
                }
            }
            string rotationStr = element.GetAttribute("rotation");
            if (!string.IsNullOrEmpty(rotationStr))
            {
                string[] posSection = rotationStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (posSection.Length == 4)
                {
                    obj.transform.rotation = new Quaternion(float.Parse(posSection[0], CultureInfo.InvariantCulture), float.Parse(posSection[1], CultureInfo.InvariantCulture), float.Parse(posSection[2], CultureInfo.InvariantCulture), float.Parse(posSection[3], CultureInfo.InvariantCulture));
                }
            }
            Transform parentTransform = obj.transform.parent;
            // Detaching makes localScale equal world scale, matching the lossyScale the writers
            // save; the one-argument SetParent keeps world values when the parent is restored, so
            // a saved scale of 4 under a parent scaled 2 ends as local scale 2.
            obj.transform.SetParent(null);
            string scaleStr = element.GetAttribute("scale");
            if (!string.IsNullOrEmpty(scaleStr))
            {
                string[] posSection = scaleStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (posSection.Length == 3)
                {
                    obj.transform.localScale = new Vector3(float.Parse(posSection[0], CultureInfo.InvariantCulture), float.Parse(posSection[1], CultureInfo.InvariantCulture), float.Parse(posSection[2], CultureInfo.InvariantCulture));
                }
            }
            obj.transform.SetParent(parentTransform);
        }
    }
}
