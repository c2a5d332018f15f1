/*
 * Plain data holder with no behavior; GroupModel references it through ext_info.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ChapterSelection
{
    public class ExtInfo
    {
        public string ComboName;
        public string ZJ;
        public List<string> AssestsPaltform;
    }
}
