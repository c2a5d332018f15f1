/*
 * Serializes a Transform into a comp element of type transform, holding its world position, its
 * world rotation as a quaternion and its lossy scale as comma-separated numbers.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace SceneMgr
{
    class XmlTransformWriter : XmlComponentDataWriter
    {
        /// <summary>
        /// Replaced in the constructor; the initial arrays only fix the sizes 3, 4 and 3 that the
        /// format strings index.
        /// </summary>
        float[] pos = new float[3];
        float[] ros = new float[4];
        float[] scale = new float[3];

        public XmlTransformWriter(Transform transform, XmlDocument doc)
            : base(transform,doc)
        {
            Vector3 position = transform.position;
            pos = new float[3] { position.x, position.y, position.z };
            Quaternion rotation = transform.rotation;
            ros = new float[4] { rotation.x, rotation.y, rotation.z, rotation.w };
            // lossyScale is the world scale, which XmlTransformReader restores by setting it while
            // the object has no parent.
            Vector3 scalevec = transform.lossyScale;
            scale = new float[3] { scalevec.x, scalevec.y, scalevec.z };

            // The numbers are formatted with the invariant culture, and XmlTransformReader parses
            // them in the invariant culture, so the decimal separator is always a dot.
            string posStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", pos[0], pos[1], pos[2]);
            // The quaternion is written in x,y,z,w order, the same order the reader passes to the
            // Quaternion constructor.
            string rotationStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", ros[0], ros[1], ros[2], ros[3]);
            string scaleStr = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", scale[0], scale[1], scale[2]);

            element.SetAttribute("type", "transform");
            element.SetAttribute("position", posStr);
            element.SetAttribute("rotation", rotationStr);
            element.SetAttribute("scale", scaleStr);
        }
    }
}
