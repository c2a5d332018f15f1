/*
 * Holds what a hair load produced: the hair instance, its plugin config, an extra bone object for
 * edits and its textures keyed by name. It copies itself into and out of the character's data so
 * the loaded hair can be stored and restored later.
 */
using System.Collections.Generic;
using UnityEngine;
namespace HDAvatarEditer
{
    public struct LoadHairResult : ILoadedData, IResIdInfo
    {
        public string Name { get; set; }
        public GameObject HairInst;
        public PLUGIN_CONFIG hairconfig;
        public GameObject ExtraBoneForModify;
        public Dictionary<string, Texture2D> hairTexes;
        public List<ResId> RelativeResIdList { get; set; }
        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.Hair;
            }
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.HairData = this;
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            var hairdata = C.Data.HairData;
            // HairData is nullable, so when nothing was saved this value is left unchanged rather
            // than cleared.
            if (hairdata.HasValue) this = hairdata.Value;
        }

        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }
    }
}
