/*
 * Defines the body-part modifier record and the loaded body-part result that carries it into a
 * character. ModifierDataBodyPart is written to and read from XML under a ModifierData_BodyPart
 * element through SerializeHelper. It resolves its asset path to exactly one resource id through
 * the character info. LoadBodyPartResult holds the mesh, bone, colour and blend-shape data
 * produced for a part, and is copied to and from the character's BodyPartDatas store, keyed by its
 * Name.
 */
using ResourceManager;
using System.Collections.Generic;
using System.Xml;

namespace HDAvatarEditer
{
    //身体部件数据
    public struct ModifierDataBodyPart : IModifierData
    {
        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.BodyPart; } }
        /// <summary>
        /// The modifier's name is the body-part category, not the asset path.
        /// </summary>
        public string Name { get { return BodypartCate; } }
        /// <summary>
        /// 大类名
        /// </summary>
        public string BodypartCate;
        /// <summary>
        /// 部件路径数据
        /// </summary>
        public string BodyAssetPath;
        /// <summary>
        /// 层次 0-2
        /// </summary>
        public int RoleLayer;
        /// <summary>
        /// 子部件类型
        /// </summary>
        public string SubPartCate;

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument doc = parentnode.OwnerDocument;
            
            XmlNode node = doc.CreateElement("ModifierData_BodyPart");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML<ModifierDataBodyPart>(this, node);
        }
        public void Deserialize(XmlNode node)
        {
           // Fills this struct in place from the node; it is passed by ref because the struct is a
           // value type and a copy would be lost.
           SerializeHelper.DeserializeXML(ref this, node);
        }
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {

            List<ResId> reses = new List<ResId>();
            var partid = this.BodyAssetPath;
            // Looks for a known resource whose local name equals the asset path; when one is
            // found, its full id is used as stored, including any net guid.
            var findres = info.QueryRoleId((lid) => lid.LocalResName == partid);
            if (findres.HasValue)
            {
                reses.Add(findres.Value);
            }
            else
            {
                // Otherwise falls back to an id with an empty first field, the asset path as the
                // local name and type assetbundle. Either way the returned list holds exactly one
                // entry.
                reses.Add(new ResId("", partid, "assetbundle"));
            }
            return reses;
        }
        /// <summary>
        /// 没存在的必要，身体部件加载会删除旧的
        /// </summary>
        public bool CheckExist(CharacterBase C)
        {
            return false;
        }
        public bool isSingleValue() { return false; }
        public float GetValue() { return float.Epsilon; }
        public string GetPartName()
        {
            // Prefers the sub-part category. For example, BodypartCate "Hair" with an empty
            // SubPartCate returns "Hair", and with SubPartCate "Bangs" returns "Bangs".
            return string.IsNullOrEmpty(SubPartCate) ? BodypartCate : SubPartCate;
        }
    }

    public struct LoadBodyPartResult : ILoadedData
    {
        public string Name
        {
            get;set;
        }

        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.BodyPart; }
        }

        //身体部件相关资源
        public string partguid;
        public RolePartObj part;

        //角色组合信息列表
        //角色组合信息之间是混血关系  比如  第一项是50%的头发0.5  第二项是50%的头发0.25  第三项是50%的头发0.25
        public List<LoadSubpartResult> SubPartsForCombine;

        //根据角色组合信息生成的Mesh的BoneWeight中，存储了关联骨骼ID，但是关联骨骼的权重信息没有，需要重新提取一遍
        //这个列表是针对 Skinned Mesh 的权重，添加Chest权重用于缓解穿模的信息
        public List<BoneInfo> DeltaBoneModifierInfos;

        /// <summary>
        /// 颜色设置
        /// </summary>
        public List<ColorRangeInfo> colorInfos;

        /// <summary>
        /// 设置重绑定的骨骼信息
        /// </summary>
        public List<ResId> RelativeResIdList { get; set; }
        public List<BoneInfo> OverriderSkeletonInfo;

        /// <summary>
        /// 为了部件而准备的morphshape信息，有些部件不是使用mesh合并的，材质球是source材质球，就只能使用blendshape
        /// </summary>
        public List<MorphBSInfo> MorphForModifierShape;

        /// <summary>
        /// 挂接部件的
        /// </summary>
        public ReletiveModifierInfo? ReletiveInfo;
        /// <summary>
        /// 额外的角色骨骼信息
        /// </summary>
        public string ExtraDeltialInfo;
        public void LoadFromCharacterData(CharacterBase C)
        {
            var load = C.Data.BodyPartDatas.GetData(Name);
            // Replaces the whole struct, including Name, with the stored copy found by Name; if
            // nothing is stored the struct is left unchanged.
            if (load.HasValue) this = load.Value;
        }
        public void SaveToCharacterData(CharacterBase C)
        {
            // Writes this copy back to the store; because this is a struct, later edits to the
            // value need another save to take effect.
            C.Data.BodyPartDatas.UpdateData(this);
        }
    }
}
