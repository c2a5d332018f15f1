/*
 * Describes the skeleton a character uses and the result of loading it. ModifierDataSkeleton names
 * the skeleton asset by path and turns it into one resource id. LoadSkeletonResult carries the
 * loaded skeleton object and is stored on the character's data. Serialize and Deserialize write
 * and read nothing for this modifier.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
    public struct ModifierDataSkeleton : IModifierData
    {
        /// <summary>
        /// 已知名字，随时都能获取,因为Name没用到,不是皮肤相关的不加载，作为标志位也可
        /// </summary>
        public string Name { get { return SkeletonPath; } }

        /// <summary>
        /// Modifier类型
        /// </summary>
        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.Skeleton; }}
        
        public string SkeletonPath;

        /// <summary>
        /// 暂时不存储
        /// </summary>
        /// <param name="C"></param>
        /// <returns></returns>
        public bool CheckExist(CharacterBase C)
        {
            return false;
        }

        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return 0;
        }

        /// <summary>
        /// Returns exactly one id: the character's known id whose local name equals SkeletonPath,
        /// or else a new assetbundle id built from that path.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<ResId> reslist = new List<ResId>();

            string partid = SkeletonPath;
            ResId? partguid = info.QueryRoleId(lid => lid.LocalResName.Equals(partid));

            if (partguid.HasValue)
            {
                reslist.Add(partguid.Value);
            }
            else
            {
                reslist.Add(new ResId("", partid, "assetbundle"));
            }

            return reslist;
        }

        public void Deserialize(XmlNode node)
        {
        }

        public void Serialize(XmlNode parentnode)
        {
        }
    }

    public struct LoadSkeletonResult : ILoadedData, IResIdInfo
    {

        public GameObject Skeleton;

        public string Name { get; set; }

        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.Skeleton; } }

        public List<ResId> RelativeResIdList { get; set; }

        /// <summary>
        /// Empty, so restoring leaves this result unchanged even though SaveToCharacterData stores
        /// it.
        /// </summary>
        public void LoadFromCharacterData(CharacterBase C)
        {
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.Skeleton = this;
        }

        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }
    }
}
