/*
 * Holds avatar part data and its persistence. PluginInfo round-trips through XML, with one child
 * element per field and the value in an attribute of the same name. RolePartInfo keeps
 * per-material area colour data as a dictionary from material index to AreaIDColorInfo lists. That
 * dictionary is built from the JSON in ExtraRoleMatColorInfos by SyncColorData or merged by
 * SetRoleMatColorInfos, and RolePartInfo also derives a role type from a part name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Linq;
using System;
using LitJson;

namespace HDAvatarEditer
{
    public class PluginInfo
    {
        public bool unique;
        public string Path;
        public string Type;
        public string Parent;
        public string Name;
        public string Description;
        public Vector3 Position = Vector3.zero;
        public Vector3 Rotation = Vector3.zero;
        /// <summary>
        /// Scale defaults to zero, not one, so an instance filled by neither Copy nor
        /// DeserializeFromXmlNode has zero scale until set.
        /// </summary>
        public Vector3 Scale = Vector3.zero;

        /// <summary>
        /// Vector3 is a struct, so the three vectors are copied by value; the strings are shared
        /// references, which cannot be changed in place.
        /// </summary>
        public void Copy(PluginInfo info)
        {
            unique = info.unique;
            Description = info.Description;
            Path = info.Path;
            Type = info.Type;
            Parent = info.Parent;
            Name = info.Name;
            Position = info.Position; ;
            Rotation = info.Rotation;
            Scale = info.Scale;
        }

        /// <summary>
        /// Writes one PluginInfo element under parentnode. Floats are written in the invariant
        /// culture, as DeserializeFromXmlNode reads them, so the text reads back the same under
        /// any number format.
        /// </summary>
        public void SerializeToXmlNode(ref XmlDocument doc, XmlNode parentnode)
        {
            XmlNode node = doc.CreateElement("PluginInfo");
            XmlElement e1 = doc.CreateElement("Unique");
            // bool.ToString writes True or False, which bool.Parse in DeserializeFromXmlNode reads
            // back.
            e1.SetAttribute("Unique", unique.ToString());

            node.AppendChild(e1);
            XmlElement e_description = doc.CreateElement("Description");
            e_description.SetAttribute("Description", Description);
            node.AppendChild(e_description);
            XmlElement e2 = doc.CreateElement("Path");
            e2.SetAttribute("Path", Path);

            node.AppendChild(e2);
            XmlElement e3 = doc.CreateElement("Type");
            e3.SetAttribute("Type", Type);

            node.AppendChild(e3);
            XmlElement e10 = doc.CreateElement("Parent");
            e10.SetAttribute("Parent", Parent);

            node.AppendChild(e10);
            XmlElement e4 = doc.CreateElement("Name");
            e4.SetAttribute("Name", Name);
            node.AppendChild(e4);

            XmlElement e7 = doc.CreateElement("Position");
            e7.SetAttribute("X", Position.x.ToString(CultureInfo.InvariantCulture));
            e7.SetAttribute("Y", Position.y.ToString(CultureInfo.InvariantCulture));
            e7.SetAttribute("Z", Position.z.ToString(CultureInfo.InvariantCulture));

            node.AppendChild(e7);
            XmlElement e8 = doc.CreateElement("Rotation");
            e8.SetAttribute("X", Rotation.x.ToString(CultureInfo.InvariantCulture));
            e8.SetAttribute("Y", Rotation.y.ToString(CultureInfo.InvariantCulture));
            e8.SetAttribute("Z", Rotation.z.ToString(CultureInfo.InvariantCulture));

            node.AppendChild(e8);
            XmlElement e9 = doc.CreateElement("Scale");
            e9.SetAttribute("X", Scale.x.ToString(CultureInfo.InvariantCulture));
            e9.SetAttribute("Y", Scale.y.ToString(CultureInfo.InvariantCulture));
            e9.SetAttribute("Z", Scale.z.ToString(CultureInfo.InvariantCulture));
            node.AppendChild(e9);
            parentnode.AppendChild(node);

        }

        /// <summary>
        /// Ignores a null node or one not named PluginInfo, leaving the fields unchanged.
        /// Description is optional and becomes empty when absent. Every other element must exist,
        /// because a missing one makes the as-cast null and the GetAttribute call after it throws.
        /// An absent attribute reads as an empty string, which bool.Parse and float.Parse reject
        /// with a FormatException.
        /// </summary>
        public void DeserializeFromXmlNode(XmlNode node)
        {
            if (node == null || node.Name != "PluginInfo")
                return;

            XmlElement uniqueEle = (node.SelectSingleNode("Unique") as XmlElement);
            unique = bool.Parse(uniqueEle.GetAttribute("Unique"));

            XmlElement descripEle = (node.SelectSingleNode("Description") as XmlElement);
            if (descripEle == null)
            {
                Description = "";
            }
            else
                Description = descripEle.GetAttribute("Description");

            XmlElement pathEle = (node.SelectSingleNode("Path") as XmlElement);
            Path = (pathEle).GetAttribute("Path");
            XmlElement typeEle = (node.SelectSingleNode("Type") as XmlElement);
            Type = typeEle.GetAttribute("Type");
            XmlElement parentEle = (node.SelectSingleNode("Parent") as XmlElement);
            Parent = parentEle.GetAttribute("Parent");

            XmlElement nameEle = (node.SelectSingleNode("Name") as XmlElement);
            Name = nameEle.GetAttribute("Name");

            XmlElement pEle = (node.SelectSingleNode("Position") as XmlElement);

            // Position is a field, not a property, so assigning its components writes into the
            // stored vector.
            Position.x = float.Parse(pEle.GetAttribute("X"), CultureInfo.InvariantCulture);
            Position.y = float.Parse(pEle.GetAttribute("Y"), CultureInfo.InvariantCulture);
            Position.z = float.Parse(pEle.GetAttribute("Z"), CultureInfo.InvariantCulture);

            XmlElement rEle = (node.SelectSingleNode("Rotation") as XmlElement);
            Rotation.x = float.Parse(rEle.GetAttribute("X"), CultureInfo.InvariantCulture);
            Rotation.y = float.Parse(rEle.GetAttribute("Y"), CultureInfo.InvariantCulture);
            Rotation.z = float.Parse(rEle.GetAttribute("Z"), CultureInfo.InvariantCulture);

            XmlElement sEle = (node.SelectSingleNode("Scale") as XmlElement);
            Scale.x = float.Parse(sEle.GetAttribute("X"), CultureInfo.InvariantCulture);
            Scale.y = float.Parse(sEle.GetAttribute("Y"), CultureInfo.InvariantCulture);
            Scale.z = float.Parse(sEle.GetAttribute("Z"), CultureInfo.InvariantCulture);

        }
    }


    public class CDecalInfo
    {
        public string Path = "";
        public string Type;
        public float resolutionratio;
        public int matIndex = 0;
        public string AppliqueName = "";
        public string oldImagePath = "";
        public string twinklePath = "";
        public Vector2 Offset = Vector2.zero;
    }


    /// <summary>
    /// A struct: methods that assign ModifyColorDatas or ExtraRoleMatColorInfos change only the
    /// copy they are called on, while an existing dictionary is shared by all copies, so Clear and
    /// in-place edits reach every copy.
    /// </summary>
    public struct RolePartInfo
    {
        public string type;
        public string BodypartCate;
        public string pType;
        public int RoleLayer;
        public string SubPartType;
        public string RolepartPath;

        public Dictionary<int, List<AreaIDColorInfo>> ModifyColorDatas;
        public string ExtraDetailInfo;
        public string ExtraRoleMatColorInfos;
        /// <summary>
        /// type is also set from InBodypartCate, so type and BodypartCate start equal; RolepartPath
        /// comes from InRolepartId.
        /// </summary>
        public RolePartInfo(string InBodypartCate = "", string InRolepartId = "", int InRolelayer = 0,
            string InPType = "Woman", string InExtraInfo = "",
            string InExtraMatColorInfo = "", Dictionary<int, List<AreaIDColorInfo>> InModifyColorDatas = null, string InSubPartType = "")
        {
            this.BodypartCate = InBodypartCate;
            this.RolepartPath = InRolepartId;
            this.RoleLayer = InRolelayer;
            this.type = InBodypartCate;
            this.pType = InPType;
            this.ExtraDetailInfo = InExtraInfo;
            this.ExtraRoleMatColorInfos = InExtraMatColorInfo;
            this.ModifyColorDatas = InModifyColorDatas;
            this.SubPartType = InSubPartType;
        }

        /// <summary>
        /// Returns null when there is no colour data at all. Otherwise it returns a new list with
        /// the entries stored under MatIndex, or an empty list when the key is missing or its value
        /// is null. Editing the result leaves the dictionary unchanged until the list is stored
        /// back, as SetRoleMatColorInfos does.
        /// </summary>
        public List<AreaIDColorInfo> GetRoleAreaInfo(int MatIndex)
        {
            if (this.ModifyColorDatas == null || this.ModifyColorDatas.Count == 0)
                return null;

            return this.ModifyColorDatas.Where(r => r.Key == MatIndex).SelectMany(s => s.Value ?? Enumerable.Empty<AreaIDColorInfo>()).ToList();
        }

        /// <summary>
        /// Merges datas into the list for MatIndex, and an entry in datas replaces any stored entry
        /// with the same ID. Example: stored IDs {1, 2} and datas IDs {2, 3} give {1, 2, 3}, where
        /// 2 is the new entry and datas follows the survivors. datas must not be null.
        /// </summary>
        public void SetRoleMatColorInfos(int MatIndex, List<AreaIDColorInfo> datas)
        {
            List<AreaIDColorInfo> areaDatas = GetRoleAreaInfo(MatIndex);

            if (areaDatas == null || areaDatas.Count == 0)
            {
                areaDatas = new List<AreaIDColorInfo>(datas);
            }
            else
            {
                areaDatas.RemoveAll(s => datas.Exists((d) => { return d.ID == s.ID; })); // 去重
                areaDatas.AddRange(datas);
            }

            // A dictionary created here belongs only to this struct copy.
            if (this.ModifyColorDatas == null)
            {
                this.ModifyColorDatas = new Dictionary<int, List<AreaIDColorInfo>>();
                this.ModifyColorDatas.Add(MatIndex, areaDatas);
                return;
            }

            if (this.ModifyColorDatas.ContainsKey(MatIndex))
            {
                this.ModifyColorDatas[MatIndex] = areaDatas;
            }
            else
                this.ModifyColorDatas.Add(MatIndex, areaDatas);
        }

        // 组装换色数据
        public void SyncColorData()
        {
            if (CommonUtility.CommonUtility.IsNullOrEmpty(this.ExtraRoleMatColorInfos))
                return;

            // The JSON is read as an array of RoleMatColorInfo; an empty result leaves the old
            // ModifyColorDatas in place after the log.
            List<RoleMatColorInfo> datas = JsonMapper.ToObject<List<RoleMatColorInfo>>(this.ExtraRoleMatColorInfos);

            if (datas == null || datas.Count == 0)
            {
                UnityEngine.Debug.LogFormat("解析区域换色数据失败，当前区域换色信息：{0} ", this.ExtraRoleMatColorInfos);
                return;
            }

            // The dictionary is replaced, not cleared, so entries added with SetRoleMatColorInfos
            // are dropped and other copies keep the old dictionary.
            this.ModifyColorDatas = new Dictionary<int, List<AreaIDColorInfo>>();

            for (int i = 0; i < datas.Count; i++)
            {
                int MatIndex = datas[i].MatIndex;

                // The value is null when ColorInfos is null; GetRoleAreaInfo reads such a list
                // as empty.
                List<AreaIDColorInfo> colorDatas = datas[i].ColorInfos?.Where(c => c.ColorModifyInfo != null && c.ColorModifyInfo.Count > 0).SelectMany(cc => cc.ColorModifyInfo).ToList();
                // When two entries share a MatIndex, the later one replaces the earlier instead of
                // being merged.
                if (ModifyColorDatas.ContainsKey(MatIndex))
                {
                    ModifyColorDatas[MatIndex] = colorDatas;
                }
                else
                    ModifyColorDatas.Add(MatIndex, colorDatas);
            }
        }

        // 清除换色信息
        public void ClearColorData()
        {
            // Clears the existing dictionary in place, so copies sharing it see it empty too.
            if (this.ModifyColorDatas != null)
                this.ModifyColorDatas.Clear();
            this.ExtraRoleMatColorInfos = "";
        }
        /// <summary>
        /// Reads the second '_'-separated token: 1 gives Man, 2 gives Woman, 3 gives Child, and any
        /// other value gives the first token. Examples: Hair_2_07 gives Woman and Boots_9 gives
        /// Boots. A null or empty name gives Woman, while a name with no underscore gives an empty
        /// string.
        /// </summary>
        public static string GetRolePartSex(string partname)
        {
            if (string.IsNullOrEmpty(partname))
            {
                return "Woman";
            }
            else
            {
                string[] argStr = partname.Split('_');
                string roleTypeStr = "";
                if (argStr.Length > 1)
                {
                    if (argStr[1] == "1")
                    {
                        roleTypeStr = "Man";
                    }
                    else if (argStr[1] == "2")
                    {
                        roleTypeStr = "Woman";
                    }
                    else if (argStr[1] == "3")
                    {
                        roleTypeStr = "Child";
                    }
                    else
                    {
                        roleTypeStr = argStr[0];
                    }
                }
                return roleTypeStr;
            }
        }
        /// <summary>
        /// SubPartType takes precedence when set; otherwise the value in type is returned.
        /// </summary>
        public string GetPartName()
        {
            return string.IsNullOrEmpty(SubPartType) ? type : SubPartType;
        }
    }
}
