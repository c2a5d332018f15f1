/*
 * Holds the settings of one Dmap modifier and the result of loading one. ModifierDataDmap stores a
 * Dmap id, a value and a fat/thin flag, serializes itself to bytes or xml, and uses the style's
 * deformation config to find which resources must be fetched for it. DMapLoadResult carries
 * per-body-part vertex data and adjusted bones, keyed by a name of the form id_flag. It is saved
 * to and restored from the character's DMapDatas under that name. ModifierDataDmap.Name and
 * GetDmapNameByDmapId build the same key when the flag is 0 or 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using CommonUtility;
using System.Xml;

namespace HDAvatarEditer
{
    public struct ModifierDataDmap : IModifierData
    {
        /// <summary>
        /// Dmap资源
        /// </summary>
        public string DmapId;
        public float value;
        /// <summary>
        /// 胖瘦标识符
        /// </summary>
        public int isfatty;

        public bool IsUpdateBones;
        /// <summary>
        /// All parameters have defaults. isfatty is compared against 1 or 0 in GetDmapTexInfoByID,
        /// so any other value matches no texture entry.
        /// </summary>
        public ModifierDataDmap(string InDmapId = "", float Invalue = 0, int InIsfattyDmap = 0, bool InIsUpdateBones = true)
        {
            this.DmapId = InDmapId;
            value = Invalue;
            isfatty = InIsfattyDmap;
            IsUpdateBones = InIsUpdateBones;
        }

        public bool isSingleValue()
        {
            return true;
        }

        public float GetValue()
        {
            return value;
        }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Dmap;
            }
        }

        public byte[] ByteCode
        {
            get
            {
                // Built anew on every read, from the current field values.
                return SerializeHelper.Serialize(this);
            }
        }

        public string Name
        {
            get
            {
                // Example: DmapId "chest" with isfatty 1 gives "chest_1". DMapLoadResult.Isfatty
                // reads the flag back from the part after the last underscore.
                return this.DmapId + "_" + this.isfatty;
            }
        }

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument mDoc = parentnode.OwnerDocument;
            XmlNode chilenode = mDoc.CreateElement("ModifierData_Dmap");
            parentnode.AppendChild(chilenode);
            SerializeHelper.SerializeXML(this, chilenode);
        }

        public void Deserialize(XmlNode node)
        {
            // Fields are written back into this struct in place, which works because a struct
            // method receives this by reference.
            SerializeHelper.DeserializeXML(ref this, node);
        }

        /// <summary>
        /// Uses the physique type of the first RoleConfig modifier as the config key, or "Woman" if
        /// there is none. The Dmap lookup depends only on the style, that key and DmapId, so every
        /// role part with a path gives the same DmapBoneEditName and the list ends with at most one
        /// ResId. With no such part the list stays empty and the config is never looked up;
        /// otherwise an unknown key makes GetDmapInfoByID throw.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<string> Bonesguids = new List<string>();
            List<ResId> DmapGuids = new List<ResId>();
            string gender = "Woman";
            foreach(var data in info.Modifierdatalist)
            {
                if(data.Type == MODIFIER_TYPE.RoleConfig)
                {
                    gender = ((ModifierDataRoleConfig)data).physiqueType.ToString();
                    break;
                }
            }
            foreach(var item in info.RoleParts)
            {
                if (string.IsNullOrEmpty(item.RolepartPath))
                    continue;    
                var Dmapinfo = GetDmapInfoByID(styleName, gender);
                if (string.IsNullOrEmpty(Dmapinfo.DmapBoneEditName)) continue;
                if (!DmapGuids.Exists(rid => rid.LocalResName == Dmapinfo.DmapBoneEditName)) 
                {
                    // If the character data has no recorded id for the name, a ResId of xml file
                    // type with an empty first field is made from the name alone.
                    var res = info.QueryRoleId(lid => lid.LocalResName == Dmapinfo.DmapBoneEditName);
                    if(res.HasValue)
                    {
                        DmapGuids.Add(res.Value);
                    }
                    else  DmapGuids.Add(new ResId(string.Empty, Dmapinfo.DmapBoneEditName, RESTYPE.XmlFile.ToString()));
                }
            }

            return DmapGuids;
        }

        /// <summary>
        /// Maps each name to the ResId recorded in the character data, or else to a new byte-file
        /// ResId with an empty first field. The output keeps the order and any duplicates of guids.
        /// </summary>
        public List<ResId> CollectDmapBytesResources(CharacterInfo info, List<string> guids)
        {
            List<ResId> Resids = new List<ResId>();
            foreach (string item in guids)
            {
                var res = info.QueryRoleId(lid => lid.LocalResName == item);
                if (res.HasValue)
                {
                    Resids.Add(res.Value);
                }
                else
                {
                    Resids.Add(new ResId(string.Empty, item, RESTYPE.ByteFile.ToString()));
                }
            }
            return Resids;
        }

        /// <summary>
        /// Throws when the style has no config for ptype. An empty config, or one with no entry
        /// whose DmapID equals this modifier's DmapId, gives a default DmapInfo, and its empty
        /// DmapBoneEditName makes CollectResources skip it.
        /// </summary>
        public DmapInfo GetDmapInfoByID(string styleName, string ptype = "Woman")
        {

            DEFORMATIONCONFIG DmConfigInstance = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleConfig(styleName, ptype);
            if (DmConfigInstance == null)
            {
                throw new Exception("不存在" + ptype + "该人物类型，请检查的人物类型是否正确");
            }

            if (DmConfigInstance.AllDmapConfig == null || DmConfigInstance.AllDmapConfig.Count == 0)
            {
                return new DmapInfo();
            }

            foreach (DmapInfo DmapInfoInstance in DmConfigInstance.AllDmapConfig)
            {
                if (DmapInfoInstance.DmapID == DmapId)
                {
                    return DmapInfoInstance;
                }
            }

            return new DmapInfo();
        }

        /// <summary>
        /// Returns the first texture entry whose fattyDmap flag, read as 1 or 0, equals isfatty.
        /// Returns null when there is no list or no match.
        /// </summary>
        public DMapTexInfo? GetDmapTexInfoByID(DmapInfo info)
        {
            if (info.DmapTexspath != null)
            {
                foreach (DMapTexInfo item in info.DmapTexspath)
                {
                    if (isfatty == (item.fattyDmap?1:0))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Always false, whatever the character holds.
        /// </summary>
        public bool CheckExist(CharacterBase C)
        {
            return false;
        }
    }

    public struct DMapLoadResult:ILoadedData
    {
        /// <summary>
        /// Dmap资源标识
        /// </summary>

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string name;
        public string DMapID;
        public List<DmapVerticesInfo> DmapInfos;
        //算法调整的Dmap的骨骼
        public List<ModifierDataAdjustBone> AdjustBonesInDmap;
        public string Name { get => name; set => name = value; }
        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Dmap;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ResId> relativeResIdList;

        public List<ResId> RelativeResIdList
        {
            get => relativeResIdList;
            set => relativeResIdList = value;
        }

        public float Value;

        /// <summary>
        /// Chains to this() so every field starts zeroed, then gives both lists empty instances. A
        /// default-constructed struct keeps them null, which UpdateDmapVerticesInfo and
        /// GetVerticesInfoByName handle.
        /// </summary>
        public DMapLoadResult(string InDmapID = "", float InValue = 0, string InName = "") : this()
        {
            DmapInfos = new List<DmapVerticesInfo>();
            DMapID = InDmapID;
            Value = InValue;
            AdjustBonesInDmap = new List<ModifierDataAdjustBone>();
            Name = InName;
            RelativeResIdList = new List<ResId>();
        }

        /// <summary>
        /// Entries are keyed by body name plus body-part category: a match is replaced, otherwise
        /// the info is appended. Because this is a struct, the list made for a null DmapInfos is
        /// kept only when the method is called on a stored variable, not on a temporary copy.
        /// </summary>
        public void UpdateDmapVerticesInfo(DmapVerticesInfo info)
        {
            if (DmapInfos == null) { DmapInfos = new List<DmapVerticesInfo>(); DmapInfos.Add(info); return; }
            var index = DmapInfos.FindIndex(data => data.BodyName == info.BodyName && data.BodypartCate == info.BodypartCate);
            if (index == -1)
            {
                DmapInfos.Add(info);
            }
            else
            {
                DmapInfos[index] = info;
            }
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.DMapDatas.UpdateData(this);
        }

        /// <summary>
        /// Replaces the whole struct with the stored entry for Name, if there is one; otherwise it
        /// is left unchanged.
        /// </summary>
        public void LoadFromCharacterData(CharacterBase C)
        {
            var data = C.Data.DMapDatas.GetData(Name);
            if (data.HasValue) this = data.Value;
        }

        /// <summary>
        /// The argument order matters: bodypart is matched against BodypartCate, and BodyName
        /// against BodyName.
        /// </summary>
        public DmapVerticesInfo? GetVerticesInfoByName(string bodypart, string BodyName)
        {
            if (DmapInfos == null) return null;
            var index = DmapInfos.FindIndex(data => data.BodyName == BodyName && data.BodypartCate == bodypart);
            if (index == -1) { return null; }
            return DmapInfos[index];

        }

        /// <summary>
        /// Example: ("chest", true) gives "chest_1", the same key ModifierDataDmap.Name builds for
        /// isfatty 1.
        /// </summary>
        public static string GetDmapNameByDmapId(string id, bool isfatty)
        {
            string fatty = isfatty ? "1" : "0";
            return id + "_" + fatty;
        }

        /// <summary>
        /// Reads the part after the last underscore, so "a_b_1" gives true and "a_b_0" false, and
        /// any non-zero number counts as true. int.Parse throws when that part is not a number, for
        /// example when Name has no underscore and is not numeric.
        /// </summary>
        public bool Isfatty()
        {
            string[] strs = Name.Split('_');
            int res = int.Parse(strs[strs.Length - 1]);
            return res == 0 ? false : true;
        }
    }
}
