/*
 * Static lookup from ResourceType to its display name; only China has an entry.
 */
using SylaTec;
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    public class ResourceSetting
    {
        public static Dictionary<ResourceType, string> ResourceDic = new Dictionary<ResourceType, string>()
        {
            {ResourceType.China,"中国"},
        };
    }
}
