/*
 * Unity component that exports the DynamicBone and DynamicBoneCollider setup of chosen objects to
 * XML plug-in files. For each object in ObjectToSaves, OnSaveButton clears the shared ConfigFile
 * and records every DynamicBone in the object's hierarchy, keyed by bone name. It then records
 * every collider under the object's topmost ancestor and notes the parent's name. Finally,
 * SaveXmlFile writes a PluginInfo block with the object's local transform, followed by one element
 * per recorded config. Start provides a default savePath when none is set.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace HDAvatarEditer
{
    public class SaveLoadDynamicBone : MonoBehaviour
    {
        [HideInInspector]
        public Transform Player = null;
        /// <summary>
        /// Written as the Type attribute of PluginInfo exactly as it stands.
        /// </summary>
        public string Type = "";
        [HideInInspector]
        public string LoadPath;
        /// <summary>
        /// Written as the text bool.ToString gives, "True" or "False".
        /// </summary>
        public bool Unique = true;
        /// <summary>
        /// Objects to export; each one gets its own folder and file.
        /// </summary>
        public Transform[] ObjectToSaves = null;
        [HideInInspector]
        public ConfigFile File = new ConfigFile();
        [HideInInspector]
        public Transform Prefab = null;
        [HideInInspector]
        public Transform LoadObject = null;
        /// <summary>
        /// Base folder for the output; each saved object gets a subfolder named after it.
        /// </summary>
        [HideInInspector]
        public string savePath = "";
        /// <summary>
        /// find a child node according to given childName
        /// </summary>
        /// <param name="RootObject"></param>
        /// <param name="TargetName"></param>
        /// <param name="ResultObject"></param>
        public void FindChildObject(Transform RootObject, string TargetName, ref Transform ResultObject)
        {
            if (RootObject == null)
                return;
            if (TargetName == RootObject.name)
            {
                ResultObject = RootObject;
                return;
            }
            else
            {
                for (int i = 0; i < RootObject.childCount; i++)
                {
                    FindChildObject(RootObject.GetChild(i), TargetName, ref ResultObject);
                }
            }
        }
        /// <summary>
        /// save duart
        /// </summary>
        /// <param name="Bone"></param>
        private void SaveDynamicBone(Transform Bone)
        {
            if (Bone == null)
                return;
            DynamicBone[] dbones = Bone.GetComponents<DynamicBone>();
            if (dbones.Length > 0)
                foreach (DynamicBone dubr in dbones)
                {
                    DynamicBoneConfig dbfig = new DynamicBoneConfig();
                    // m_Root is stored only by name, and its name is read here, so every component
                    // needs a root assigned.
                    dbfig.m_Root = dubr.m_Root.name;
                    dbfig.m_UpdateRate = dubr.m_UpdateRate;
                    dbfig.m_Damping = dubr.m_Damping;
                    // Curves are stored as their keyframe arrays, which keep times, values and
                    // tangents but not the curve's wrap modes.
                    dbfig.m_DampingDistrib = dubr.m_DampingDistrib.keys;
                    dbfig.m_Elasticity = dubr.m_Elasticity;
                    dbfig.m_ElasticityDistrib = dubr.m_ElasticityDistrib.keys;
                    dbfig.m_Stiffness = dubr.m_Stiffness;
                    dbfig.m_StiffnessDistrib = dubr.m_StiffnessDistrib.keys;
                    dbfig.m_Inert = dubr.m_Inert;
                    dbfig.m_InertDistrib = dubr.m_InertDistrib.keys;
                    dbfig.m_Radius = dubr.m_Radius;
                    dbfig.m_RadiusDistrib = dubr.m_RadiusDistrib.keys;
                    dbfig.m_EndLength = dubr.m_EndLength;
                    dbfig.m_EndOffset = dubr.m_EndOffset;
                    dbfig.m_Gravity = dubr.m_Gravity;
                    dbfig.m_Force = dubr.m_Force;
                    // Colliders and exclusions are stored as transform names. Empty slots, empty
                    // names and the literal name "null" are skipped, so a transform with that name
                    // cannot be saved as a reference.
                    foreach (DynamicBoneCollider dbc in dubr.m_Colliders)
                    {
                        if (null == dbc)
                            continue;
                        string colname = dbc.transform.name;
                        if (colname.Length > 0 && colname != "null")
                            dbfig.m_Colliders.Add(colname);
                    }
                    foreach (Transform et in dubr.m_Exclusions)
                    {
                        if (null == et)
                            continue;
                        string exname = et.name;
                        if (exname.Length > 0 && exname != "null")
                            dbfig.m_Exclusions.Add(exname);
                    }
                    dbfig.m_FreezeAxis = dubr.m_FreezeAxis;
                    dbfig.m_DistantDisable = dubr.m_DistantDisable;
                    // A missing or unnamed reference object leaves m_ReferenceObject at the value
                    // DynamicBoneConfig starts with.
                    if (dubr.m_ReferenceObject != null)
                        if (dubr.m_ReferenceObject.name.Length > 0)
                            dbfig.m_ReferenceObject = dubr.m_ReferenceObject.name;
                    dbfig.m_DistanceToObject = dubr.m_DistanceToObject;
                    File.ObjectsWithDynamicBone.Add(new KeyValuePair<string, DynamicBoneConfig>(Bone.name, dbfig));
                }
            // Descendants are visited after the bone's own components, so entries come out in
            // depth-first order.
            for (int i = 0; i < Bone.childCount; i++)
            {
                SaveDynamicBone(Bone.GetChild(i));
            }
        }
        /// <summary>
        /// save duart collider
        /// </summary>
        /// <param name="Bone"></param>
        private void SaveDynamicBoneCollider(Transform Bone)
        {
            if (Bone == null)
                return;
            DynamicBoneCollider[] dbcs = Bone.GetComponents<DynamicBoneCollider>();
            if (dbcs.Length > 0)
                foreach (DynamicBoneCollider dbc in dbcs)
                {
                    DynamicBoneColliderConfig dbcfig = new DynamicBoneColliderConfig();
                    dbcfig.m_Center = dbc.m_Center;
                    dbcfig.m_Radius = dbc.m_Radius;
                    dbcfig.m_Height = dbc.m_Height;
                    dbcfig.m_Direction = dbc.m_Direction;
                    dbcfig.m_Bound = dbc.m_Bound;
                    File.ObjectsWithDynamicBoneColliders.Add(new KeyValuePair<string, DynamicBoneColliderConfig>(Bone.name, dbcfig));
                }
            for (int i = 0; i < Bone.childCount; i++)
            {
                SaveDynamicBoneCollider(Bone.GetChild(i));
            }
        }
        /// <summary>
        /// save the xmnl file
        /// </summary>
        /// <param name="SavePath"></param>
        /// <param name="ObjectToSave"></param>
        private void SaveXmlFile(string SavePath, Transform ObjectToSave)
        {
            if (SavePath.Length <= 0)
                return;
            if (ObjectToSave == null)
                return;

            XmlDocument doc = new XmlDocument();
            XmlElement xe1 = doc.CreateElement("PluginConfig");
            XmlElement xe2 = doc.CreateElement("ModifierData_Plugin");

            XmlElement PluginInfo = doc.CreateElement("PluginInfo");
            XmlElement Unique = doc.CreateElement("Unique");
            Unique.SetAttribute("Unique", this.Unique.ToString());
            PluginInfo.AppendChild(Unique);
            XmlElement Path = doc.CreateElement("Path");
            // The Path attribute is written empty by this method.
            Path.SetAttribute("Path", "");
            PluginInfo.AppendChild(Path);
            XmlElement Type = doc.CreateElement("Type");
            Type.SetAttribute("Type", this.Type);
            PluginInfo.AppendChild(Type);
            XmlElement Parent = doc.CreateElement("Parent");
            // ParentName has to be set before this call; OnSaveButton sets it just beforehand.
            Parent.SetAttribute("Parent", File.ParentName);
            PluginInfo.AppendChild(Parent);
            XmlElement Name = doc.CreateElement("Name");
            Name.SetAttribute("Name", ObjectToSave.name);
            PluginInfo.AppendChild(Name);

            XmlElement Position = doc.CreateElement("Position");
            // Position, rotation and scale are local to the parent and written in
            // invariant-culture text; rotation is stored as Euler angles in degrees, in the 0 to
            // 360 range Unity reports.
            Position.SetAttribute("X", ObjectToSave.transform.localPosition.x.ToString(CultureInfo.InvariantCulture));
            Position.SetAttribute("Y", ObjectToSave.transform.localPosition.y.ToString(CultureInfo.InvariantCulture));
            Position.SetAttribute("Z", ObjectToSave.transform.localPosition.z.ToString(CultureInfo.InvariantCulture));
            PluginInfo.AppendChild(Position);
            XmlElement Rotation = doc.CreateElement("Rotation");
            Rotation.SetAttribute("X", ObjectToSave.transform.localEulerAngles.x.ToString(CultureInfo.InvariantCulture));
            Rotation.SetAttribute("Y", ObjectToSave.transform.localEulerAngles.y.ToString(CultureInfo.InvariantCulture));
            Rotation.SetAttribute("Z", ObjectToSave.transform.localEulerAngles.z.ToString(CultureInfo.InvariantCulture));
            PluginInfo.AppendChild(Rotation);
            XmlElement Scale = doc.CreateElement("Scale");
            Scale.SetAttribute("X", ObjectToSave.transform.localScale.x.ToString(CultureInfo.InvariantCulture));
            Scale.SetAttribute("Y", ObjectToSave.transform.localScale.y.ToString(CultureInfo.InvariantCulture));
            Scale.SetAttribute("Z", ObjectToSave.transform.localScale.z.ToString(CultureInfo.InvariantCulture));
            PluginInfo.AppendChild(Scale);
            xe2.AppendChild(PluginInfo);

            for (int i = 0; i < File.ObjectsWithDynamicBone.Count; i++)
            {
                DynamicBoneConfig fig = File.ObjectsWithDynamicBone[i].Value;
                // The bone name is copied from the list key into the config just before
                // serializing, so each element records which bone it belongs to.
                fig.m_object = File.ObjectsWithDynamicBone[i].Key;
                fig.SerializeToXmlNode(ref doc, xe2);
            }
            for (int i = 0; i < File.ObjectsWithDynamicBoneColliders.Count; i++)
            {
                DynamicBoneColliderConfig fig = File.ObjectsWithDynamicBoneColliders[i].Value;
                fig.m_object = File.ObjectsWithDynamicBoneColliders[i].Key;
                fig.SerializeToXmlNode(ref doc, xe2);
            }
            xe1.AppendChild(xe2);

            doc.AppendChild(xe1);
            // XmlDocument.Save overwrites any existing file at that path.
            doc.Save(SavePath);

        }
        /// <summary>
        /// save duart into xmlfile
        /// </summary>
        public void OnSaveButton()
        {
            // With no objects or an empty base path, nothing is written and only "save fail" is
            // printed.
            if (ObjectToSaves == null || savePath.Length == 0)
            {
                print("save fail");
                return;
            }
            // Example: with savePath "Out" and an object named Hair, the file goes to
            // Out/Hair/Hair_Plugin.xml.
            foreach (Transform ObjectToSave in ObjectToSaves)
            {
                File.Clear();
                SaveDynamicBone(ObjectToSave);
                print("SaveDynamicBone success");
                // Starting from the root collects the colliders of the whole hierarchy, including
                // those on branches outside the saved object that its DynamicBones may list.
                SaveDynamicBoneCollider(ObjectToSave.root);
                print("SaveDynamicBoneCollider success");

                File.ParentName = ObjectToSave.parent.name;

                // The subfolder is created first because XmlDocument.Save does not create missing
                // directories.
                if (!Directory.Exists(savePath + "/" + ObjectToSave.name))
                    Directory.CreateDirectory(savePath + "/" + ObjectToSave.name);
                SaveXmlFile(savePath + "/" + ObjectToSave.name + "/" + ObjectToSave.name + "_Plugin.xml", ObjectToSave);
            }
        }
        /// <summary>
        /// set the default save path
        /// </summary>
        private void Start()
        {
            // Only an empty path is replaced; a value already set in the inspector is kept.
            if (savePath.Length == 0)
            {
                savePath = Application.streamingAssetsPath + "/PluginConfig.xml";
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
