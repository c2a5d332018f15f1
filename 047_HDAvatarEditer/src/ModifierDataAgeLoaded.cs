/*
 * Result of an age load: the age value, the age ID and the assembled AgeData array, plus a name
 * that LoaderProxyBase.Finish copies from the input. It is written to and read back from the
 * character's AgeDatas collection, keyed by that name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// AgeData的加工过程:<para/>
/// 1.根据LoaderMorphProxy 加载 BodyPart.AgeMorphInfo -> List&lt;AgeMorphInfo&gt;添加属性,添加文理,添加图片。<para/>
/// 2.生成AgeData
/// 3.如果有 AgeData 的改变，则保存 
/// </summary>
namespace HDAvatarEditer
{
    /// <summary>
    /// 年龄数据加载器。
    /// </summary>
    public struct ModifierDataAgeLoaded : ILoadedData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        public string Name { get => name; set => name = value; }
        public float Age;
        public int AgeID;
        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.Age; } }
        public AgeData[] AgeDatas;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<ResId> relativeResIdList;
        public List<ResId> RelativeResIdList { get => relativeResIdList; set => relativeResIdList = value; }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.AgeDatas.UpdateData(this);
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // If no entry exists under Name, the struct keeps its current values.
            ModifierDataAgeLoaded? d = C.Data.AgeDatas.GetData(Name);
            if (d.HasValue)
                this = d.Value;
        }
    }
}
