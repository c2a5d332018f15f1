using System.Xml;
using UnityEngine;

namespace SceneMgr
{
    /// <summary>
    /// Writes the world-space position, rotation (x,y,z,w) and lossy scale of a Transform.
    /// </summary>
    class XmlTransformWriter : XmlComponentDataWriter
    {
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
            Vector3 scalevec = transform.lossyScale;
            scale = new float[3] { scalevec.x, scalevec.y, scalevec.z };

            // The numbers are formatted with the current culture, and XmlTransformReader parses
            // them with float.Parse in the current culture. Both sides need to agree on the
            // decimal separator.
            string posStr = string.Format("{0},{1},{2}", pos[0], pos[1], pos[2]);
            string rotationStr = string.Format("{0},{1},{2},{3}", ros[0], ros[1], ros[2], ros[3]);
            string scaleStr = string.Format("{0},{1},{2}", scale[0], scale[1], scale[2]);

            element.SetAttribute("type", "transform");
            element.SetAttribute("position", posStr);
            element.SetAttribute("rotation", rotationStr);
            element.SetAttribute("scale", scaleStr);
        }
    }
}
