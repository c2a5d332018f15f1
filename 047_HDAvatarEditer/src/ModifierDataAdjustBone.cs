/*
 * Bone-adjustment data that serves both as modifier input and as its own loaded result. It carries
 * a bone name, a per-axis modify value with per-axis min and max bounds, and several flags. It
 * saves to and loads from XML through SerializeHelper and is kept in the character's AdjustBones
 * collection, keyed by its Name. LoaderAdjustBoneProxy has nothing to load and finishes at once
 * with the input.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Mono.Data.Sqlite;

namespace HDAvatarEditer
{
    public struct ModifierDataAdjustBone : IModifierData, ILoadedData
    {
        public bool isAlignmentNeeded;
        public bool isAffectSubBones;


        public string BoneName;
        public Vector3 modifyParam;
        public Vector3 minValue;
        public Vector3 maxValue;

        public int modifyType;

        public bool isChangeBindPos;

        public string version;

        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.AdjustBone; } }

        public byte[] ByteCode
        {
            get { return SerializeHelper.Serialize<ModifierDataAdjustBone>(this); }
        }

        public string Name
        {
            get
            {
                // The name joins the bone name and modifyType, e.g. BoneName "Spine" with
                // modifyType 2 gives "AdjustBone_Spine2". It is the key used by CheckExist and
                // LoadFromCharacterData.
                return "AdjustBone_" + BoneName + modifyType.ToString();
            }
            set
            {
                value = "AdjustBone_" + BoneName + modifyType.ToString();
            }
        }

        public List<ResId> RelativeResIdList
        {
            get;
            set;
        }

        #region Saving

        public void Serialize(XmlNode parentnode)
        {
            XmlDocument doc = parentnode.OwnerDocument;
            XmlNode node = doc.CreateElement("ModifierData_AdjustBone");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML<ModifierDataAdjustBone>(this, node);
        }

        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML<ModifierDataAdjustBone>(ref this, node);
            // Data marked version "1.0" holds modifyParam as a fraction of each axis range, and it
            // is converted to an absolute value with param * (max - min) + min. E.g. 0.5 with min
            // 0 and max 2 gives 1, and an axis whose max is below its min becomes 0.
            if (this.version == "1.0")
            {
                float vec0 = (((maxValue.x - minValue.x) < 0) ? 0 : (modifyParam.x * (maxValue.x - minValue.x) + minValue.x));
                float vec1 = (((maxValue.y - minValue.y) < 0) ? 0 : (modifyParam.y * (maxValue.y - minValue.y) + minValue.y));
                float vec2 = (((maxValue.z - minValue.z) < 0) ? 0 : (modifyParam.z * (maxValue.z - minValue.z) + minValue.z));

                modifyParam = new Vector3(vec0, vec1, vec2);
                // Clearing the version makes the conversion run only once, even if the struct is
                // saved and loaded again.
                this.version = null;
            }
        }

        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            return null;
        }

        #endregion

        #region Copy Paired Bone Value
        /// <summary>
        /// Turns the paired bone's value into a fraction of its own range and applies that fraction
        /// within this bone's range. E.g. pair range 0..2 with value 1 gives 0.5, which in a range
        /// -1..1 gives 0. A pair range of 0.0001 or less uses fraction 0, i.e. this bone's minimum,
        /// and Mathf.Lerp clamps fractions to 0..1.
        /// </summary>
        public void CopyPairboneData(ModifierDataAdjustBone pairdata)
        {
            float Vecr0 = ((pairdata.maxValue.x - pairdata.minValue.x) > 0.0001) ? ((pairdata.modifyParam.x - pairdata.minValue.x) / (pairdata.maxValue.x - pairdata.minValue.x)) : (0);
            float Vecr1 = ((pairdata.maxValue.y - pairdata.minValue.y) > 0.0001) ? ((pairdata.modifyParam.y - pairdata.minValue.y) / (pairdata.maxValue.y - pairdata.minValue.y)) : (0);
            float Vecr2 = ((pairdata.maxValue.z - pairdata.minValue.z) > 0.0001) ? ((pairdata.modifyParam.z - pairdata.minValue.z) / (pairdata.maxValue.z - pairdata.minValue.z)) : (0);

            this.modifyParam.x = Mathf.Lerp(minValue.x, maxValue.x, Vecr0);
            this.modifyParam.y = Mathf.Lerp(minValue.y, maxValue.y, Vecr1);
            this.modifyParam.z = Mathf.Lerp(minValue.z, maxValue.z, Vecr2);
        }
        #endregion

        #region Load&Save Character
        public bool CheckExist(CharacterBase C)
        {
            return C.Data.AdjustBones.IsExist(this.Name);
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.AdjustBones.UpdateData(this);
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // If the character has no entry under this Name, the struct keeps its current values.
            ModifierDataAdjustBone? d = C.Data.AdjustBones.GetData(this.Name);
            if (d.HasValue)
                this = d.Value;
        }
        #endregion


        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return float.Epsilon;
        }
    }

    public class LoaderAdjustBoneProxy : LoaderProxyBase<ModifierDataAdjustBone, ModifierDataAdjustBone>, ILoaderProxy
    {
        public LoaderAdjustBoneProxy(CharacterBase InOwner, ModifierDataAdjustBone inputData, System.Action OnLoadFinish)
            : base(InOwner, inputData, OnLoadFinish)
        {

        }

        public LoaderAdjustBoneProxy()
        {
        }

        /// <summary>
        /// Nothing needs loading, so the input itself is passed as the output and stored right
        /// away.
        /// </summary>
        public void LoadInfo()
        {
            Finish(InputData);
        }
    }
}
