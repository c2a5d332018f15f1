/*
 * Holds the data saved for one avatar plug-in file. DynamicBoneColliderConfig keeps the settings
 * of a single DynamicBoneCollider together with the name of the bone it sits on. It is filled from
 * a live component or from XML through DeserializeFromXmlNode, written out through
 * SerializeToXmlNode, and applied to a rig by ConfigureComponent, which finds the bone by name and
 * creates or updates its collider. ConfigFile only stores data: the object's parent name and
 * placement, plus lists of bone and collider settings keyed by bone name, which the saver fills
 * after calling Clear for each object.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
//--------------------------------------------------------------------
namespace HDAvatarEditer
{
    /// <summary>
    /// Keeps the bone as a name rather than a Transform, so the settings can be written to XML and
    /// later matched against any instance of the rig whose bones carry the same names.
    /// </summary>
    public class DynamicBoneColliderConfig
    {
        // COpy the value from another 
        public void Copy(DynamicBoneColliderConfig config)
        {
            // All six fields are copied, including the bone name, so the copy targets the same
            // bone as the source.
            m_object = config.m_object;
            m_Center = config.m_Center;
            m_Radius = config.m_Radius;
            m_Height = config.m_Height;
            m_Direction = config.m_Direction;
            m_Bound = config.m_Bound;
        }
        /// <summary>
        /// Serialize DynamicBoneColliderConfig into XMLNode
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parentnode"></param>
        public void SerializeToXmlNode(ref XmlDocument doc, XmlNode parentnode)
        {
            // Each field becomes its own element whose value sits in an attribute of the same name
            // (Center uses X/Y/Z). DeserializeFromXmlNode reads exactly these names, so renaming
            // one side breaks the round trip. Floats are written and read in the invariant
            // culture, so a file reads back the same under any number format.
            XmlNode node = doc.CreateElement("DynamicBoneColliderConfig");
            XmlNode nodeobj = doc.CreateElement("Object");
            XmlNode nodecenter = doc.CreateElement("Center");
            XmlNode noderadius = doc.CreateElement("Radius");
            XmlNode nodeheight = doc.CreateElement("Height");
            XmlNode nodedirection = doc.CreateElement("Direction");
            XmlNode nodebound = doc.CreateElement("Bound");

            (nodeobj as XmlElement).SetAttribute("Object", m_object);
            (nodecenter as XmlElement).SetAttribute("X", m_Center.x.ToString(CultureInfo.InvariantCulture));
            (nodecenter as XmlElement).SetAttribute("Y", m_Center.y.ToString(CultureInfo.InvariantCulture));
            (nodecenter as XmlElement).SetAttribute("Z", m_Center.z.ToString(CultureInfo.InvariantCulture));
            (noderadius as XmlElement).SetAttribute("Radius", m_Radius.ToString(CultureInfo.InvariantCulture));
            (nodeheight as XmlElement).SetAttribute("Height", m_Height.ToString(CultureInfo.InvariantCulture));
            // A direction outside X, Y and Z writes no Direction attribute; reading such a file
            // back leaves the target's current direction unchanged.
            switch (m_Direction)
            {
                case DynamicBoneCollider.Direction.X:
                    (nodedirection as XmlElement).SetAttribute("Direction", "X");
                    break;
                case DynamicBoneCollider.Direction.Y:
                    (nodedirection as XmlElement).SetAttribute("Direction", "Y");
                    break;
                case DynamicBoneCollider.Direction.Z:
                    (nodedirection as XmlElement).SetAttribute("Direction", "Z");
                    break;
            }
            // As with Direction, an unlisted Bound value leaves the element without its attribute.
            switch (m_Bound)
            {
                case DynamicBoneCollider.Bound.Outside:
                    (nodebound as XmlElement).SetAttribute("Bound", "Outside");
                    break;
                case DynamicBoneCollider.Bound.Inside:
                    (nodebound as XmlElement).SetAttribute("Bound", "Inside");
                    break;
            }
            node.AppendChild(nodeobj);
            node.AppendChild(nodecenter);
            node.AppendChild(noderadius);
            node.AppendChild(nodeheight);
            node.AppendChild(nodedirection);
            node.AppendChild(nodebound);

            // The element is attached only once it is complete, with six children in the order
            // Object, Center, Radius, Height, Direction, Bound.
            parentnode.AppendChild(node);
        }
        /// <summary>
        /// Deserialize DynamicBoneColliderConfig from XMLNode
        /// </summary>
        public void DeserializeFromXmlNode(XmlNode node)
        {
            // A null node or an element with another name is ignored and every field keeps its
            // value, so any child of the plug-in element can be passed in without filtering first.
            if (node == null || node.Name != "DynamicBoneColliderConfig")
                return;
            // Children are matched by name, so their order in the file does not matter; unknown
            // children are skipped, and a missing child leaves its field at the current value,
            // which on a fresh object is the default declared below.
            foreach (XmlNode child in node.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Object":
                        m_object = (child as XmlElement).GetAttribute("Object");
                        break;
                    case "Center":
                        // GetAttribute returns an empty string for a missing attribute and
                        // float.Parse throws on it, so a Center element needs all three of X, Y
                        // and Z.
                        float centerx = float.Parse((child as XmlElement).GetAttribute("X"), CultureInfo.InvariantCulture);
                        float centery = float.Parse((child as XmlElement).GetAttribute("Y"), CultureInfo.InvariantCulture);
                        float centerz = float.Parse((child as XmlElement).GetAttribute("Z"), CultureInfo.InvariantCulture);
                        m_Center = new Vector3(centerx, centery, centerz);
                        break;
                    case "Radius":
                        m_Radius = float.Parse((child as XmlElement).GetAttribute("Radius"), CultureInfo.InvariantCulture);
                        break;
                    case "Height":
                        m_Height = float.Parse((child as XmlElement).GetAttribute("Height"), CultureInfo.InvariantCulture);
                        break;
                    case "Direction":
                        // Matching is case-sensitive and an unknown string changes nothing, so "x"
                        // leaves m_Direction as it was.
                        switch ((child as XmlElement).GetAttribute("Direction"))
                        {
                            case "X":
                                m_Direction = DynamicBoneCollider.Direction.X;
                                break;
                            case "Y":
                                m_Direction = DynamicBoneCollider.Direction.Y;
                                break;
                            case "Z":
                                m_Direction = DynamicBoneCollider.Direction.Z;
                                break;
                        }
                        break;
                    case "Bound":
                        switch ((child as XmlElement).GetAttribute("Bound"))
                        {
                            case "Outside":
                                m_Bound = DynamicBoneCollider.Bound.Outside;
                                break;
                            case "Inside":
                                m_Bound = DynamicBoneCollider.Bound.Inside;
                                break;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Applies the stored settings to a rig. It finds the transform under rootBone whose name
        /// equals m_object, then copies the five collider values onto that bone's
        /// DynamicBoneCollider, adding one if the bone has none.
        /// </summary>
        public void ConfigureComponent(Transform rootBone)
        {
            if (rootBone == null)
                return;

            Transform bone = null;
            // The result includes rootBone itself, but inactive objects are left out by default,
            // so a bone on a disabled object is never found.
            Transform[] array = rootBone.GetComponentsInChildren<Transform>();
            if (array == null)
            {
                Debug.Log("the rootbone cannnot find children in TransformComponents");
                return;
            }
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == null)
                {
                    Debug.Log("the bone is null!: bone index: " + i);
                    continue;
                }
                else
                    if (array[i].name == m_object)
                {
                    // The first match wins; if several bones share the name, the rest are left
                    // untouched.
                    bone = array[i];
                    break;
                }
            }
            // If no bone has that name, nothing is added or changed.
            if (bone == null)
                return;
            DynamicBoneCollider coll;
            // An existing collider is reused rather than a second one being added; if the bone has
            // several, only the one GetComponent returns is updated.
            if (bone.gameObject.GetComponent<DynamicBoneCollider>())
                coll = bone.gameObject.GetComponent<DynamicBoneCollider>();
            else
                coll = bone.gameObject.AddComponent<DynamicBoneCollider>();
            // m_object is not copied onto the component, because the bone the collider is on
            // already identifies it.
            coll.m_Center = m_Center;
            coll.m_Radius = m_Radius;
            coll.m_Height = m_Height;
            coll.m_Direction = m_Direction;
            coll.m_Bound = m_Bound;
        }
        /// <summary>
        /// With the empty default, the search only matches a transform whose name is empty.
        /// </summary>
        public string m_object = "";
        public Vector3 m_Center = Vector3.zero;
        public float m_Radius = 0.0f;
        public float m_Height = 0.0f;
        public DynamicBoneCollider.Direction m_Direction = DynamicBoneCollider.Direction.X;
        public DynamicBoneCollider.Bound m_Bound = DynamicBoneCollider.Bound.Outside;
    }  // public class DynamicBoneColliderConfig
    //--------------------------------------------------------------------
    public class ConfigFile
    {
        public bool Unique = true;
        public string ParentName = null;
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
        /// <summary>
        /// A list of pairs is used instead of a dictionary, so one bone can appear several times
        /// when it carries several components.
        /// </summary>
        public List<KeyValuePair<string, DynamicBoneConfig>> ObjectsWithDynamicBone = new List<KeyValuePair<string, DynamicBoneConfig>>();
        public List<KeyValuePair<string, DynamicBoneColliderConfig>> ObjectsWithDynamicBoneColliders = new List<KeyValuePair<string, DynamicBoneColliderConfig>>();
        public void Clear()
        {
            // ParentName is reset to an empty string rather than null, and the three vectors are
            // zeroed, but Unique keeps its current value.
            ParentName = "";
            Position = Rotation = Scale = Vector3.zero;
            ObjectsWithDynamicBone.Clear();
            ObjectsWithDynamicBoneColliders.Clear();
        }

    }  // public class ConfigFile
}
