/*
 * Describes a shoe modifier and the loaded shoe-bone result. ModifierDataShoesInfo carries a
 * single lift value, is XML-serialized under a ModifierData_ShoesInfo element, and maps that value
 * onto a five-step blend-shape scale; it requests no resources of its own. ShoesBoneLoadResult is
 * kept in the character's ShoesBoneDatas store under the fixed name of the ShoesInfo type.
 */
using ResourceManager;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace HDAvatarEditer
{
   /// <summary>
   /// 鞋部件信息
   /// </summary>
    public struct ModifierDataShoesInfo : IModifierData
    {
        /// <summary>
        /// 骨骼文件名字
        /// </summary>
        public string ShoesBoneFileName;
        /// <summary>
        /// 网格权重变更
        /// </summary>
        public string MeshDeltaName;

        public float LiftValue;


        /// <summary>
        /// Marks this modifier as driven by one number, which GetValue returns as LiftValue.
        /// </summary>
        public bool isSingleValue() { return true; }
        public float GetValue() { return LiftValue; }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.ShoesInfo;
            }
        }

        public string Name
        {
            get
            {
                // The name is the type name, so every shoe modifier has the same name.
                return Type.ToString();
            }
        }

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument doc = parentnode.OwnerDocument;

            XmlNode node = doc.CreateElement("ModifierData_ShoesInfo");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML<ModifierDataShoesInfo>(this, node);
        }
        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this, node);
        }

        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            // Returns null rather than an empty list, so callers must handle null.
            return null;
        }
        public bool CheckExist(CharacterBase C)
        {
            return false;
        }
        public float GetMeshDeltaValue()
        {

            // Mathf.Lerp clamps LiftValue to 0..1 before scaling it to 0..5, and the result is
            // rounded up. For example, 0.3 gives 1.5 and then 2, 0 gives 0, and 1.4 gives 5.
            return Mathf.CeilToInt( Mathf.Lerp(0, 5, LiftValue));
        }
        public float GetBlendShapeCount()
        {
            // This count matches the upper end of the 0..5 range used in GetMeshDeltaValue.
            return 5;
        }
    }

    public struct ShoesBoneLoadResult : ILoadedData
    {
        public string Name
        {
            get { return Type.ToString(); }
            // Assignments are discarded, so the store key is always the ShoesInfo type name.
            set { }
        }
        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.ShoesInfo; }
        }
        public List<ResId> RelativeResIdList { get; set; }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.ShoesBoneDatas.UpdateData(this);
        }
        public void LoadFromCharacterData(CharacterBase C)
        {
            var load = C.Data.ShoesBoneDatas.GetData(Name);
            // Replaces the whole struct with the stored copy when one exists; otherwise the struct
            // is left unchanged.
            if (load.HasValue) this = load.Value;
        }
        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }

        public float LiftValue;

        /// <summary>
        /// 鞋骨骼BlendShape相关
        /// </summary>
        public string BSName;
        public int BSCount;

        /// <summary>
        /// 预留可能要和BlendShape数据综合使用
        /// 添加骨骼的变更信息
        /// 用于处理 添加的骨骼  底部变形问题
        /// </summary>
        public List<ChangeBoneInfo> DeltaBoneInfos;

    }

}
