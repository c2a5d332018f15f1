/*
 * Age modifier input: an age value and an age ID, named "Age_" plus the ID. It saves to XML
 * through SerializeHelper. The three-argument CollectResources reads the role's deformation config
 * and gathers the resource IDs of textures for age parts that have texture paths but no loaded
 * textures yet. Each name is resolved through CharacterInfo, or else becomes an asset-bundle
 * ResId.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Mono.Data.Sqlite;

namespace HDAvatarEditer
{
    /// <summary>
    /// 年龄数据存储器。
    /// </summary>
    public struct ModifierDataAge : IModifierData
    {
        public float Age;
        public int AgeID;

        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.Age; } }

        public string Name
        {
            get { return "Age_" + AgeID; }
        }

        public bool CheckExist(CharacterBase C)
        {
            return false;
        }

        public bool isSingleValue()
        {
            return true;
        }

        public float GetValue()
        {
            return this.Age;
        }

        /// <summary>
        /// Takes both names of each pair without duplicates and matches each against a
        /// LocalResName. Unmatched names get a new ResId made of an empty first argument, the name
        /// and "assetbundle".
        /// </summary>
        private static List<ResId> GetTexGuids(List<KeyValuePair<string, KeyValuePair<string, string>>> texesPath, CharacterInfo info)
        {
            List<ResId> re = new List<ResId>();
            List<string> names = new List<string>();
            foreach (var v in texesPath)
            {
                if (!names.Contains(v.Value.Key))
                    names.Add(v.Value.Key);
                if (!names.Contains(v.Value.Value))
                    names.Add(v.Value.Value);
            }
            foreach (var v in names)
            {
                ResId? temp = info.QueryRoleId(resid => resid.LocalResName == v);
                if (temp.HasValue)
                {
                    re.Add(temp.Value);
                }
                else
                {
                    re.Add(new ResId("", v, "assetbundle"));
                }
            }
            return re;
        }

        #region 资源搜集
        /// <summary>
        /// Returns an empty list when the role has no config, and removes duplicate IDs across
        /// parts by ResId equality.
        /// </summary>
        public List<ResId> CollectResources(string styleName, string roleType, CharacterInfo info)
        {
            List<ResId> re = new List<ResId>();
            DEFORMATIONCONFIG config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleConfig(styleName, roleType);
            if (config == null)
                return re;
            ModelAgeInfo agefInfo = config.AllModelAgeConfig;
            for (int i = 0; i < agefInfo.AgeMorphInfo.Count; i++)
            {
                ModelAgeMorphInfo item = agefInfo.AgeMorphInfo[i];
                // Same filter the texture loader uses: parts whose textures are already filled are
                // skipped.
                if (item.texes.Count == 0 && item.texesPath.Count != 0)
                {
                    List<ResId> temp = GetTexGuids(item.texesPath, info);
                    foreach (var v in temp)
                    {
                        if (!re.Contains(v))
                            re.Add(v);
                    }
                }
            }
            return re;
        }
        #endregion


        #region Save
        public void Serialize(XmlNode parentnode)
        {
            XmlDocument doc = parentnode.OwnerDocument;
            XmlNode node = doc.CreateElement("ModifierData_Age");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML<ModifierDataAge>(this, node);
        }

        public void Deserialize(XmlNode node)
        {
            SerializeHelper.DeserializeXML<ModifierDataAge>(ref this, node);
        }
        #endregion

        #region 资源搜集
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            return null;
        }
        #endregion

    }
}
