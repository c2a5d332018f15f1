/*
 * Static lookup from three LanguageType values to each language's own display name; any other
 * value has no entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    class LanguageSetting
    {
        public static Dictionary<SylaTec.LanguageType, string> LanguageDic = new Dictionary<SylaTec.LanguageType, string>()
        {
            {SylaTec.LanguageType.SimplifiedChinese,"简体中文"},
            {SylaTec.LanguageType.TraditionalChinese,"繁體中文"},
            {SylaTec.LanguageType.English, "English"}
        };
    }
}
