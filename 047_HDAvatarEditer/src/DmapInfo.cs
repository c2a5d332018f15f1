/*
 * Plain data record holding an ID, a name, texture entries, bone-edit ranges, a bone-edit name and
 * a physique type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class DmapInfo
    {
        public string DmapID;

        public string name;


        public List<DMapTexInfo> DmapTexspath;


        public List<RangeValue> bonesEdit;

        public string DmapBoneEditName;

        public PHYSIQUE_TYPE physiqueType;

    }
}
