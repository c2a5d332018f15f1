/*
 * Scene configuration with two flags, a name lookup by language that falls back to Name, and a
 * case-sensitive "3D" category check that is false when Category is null.
 */
using System;

namespace SylaTec
{
    public class SceneData : SceneConfig
    {
        //本地化数据
        public bool Local;
        public bool Default;

        public string GetSceneName(string language)
        {
            if (NameDict != null && NameDict.ContainsKey(language))
            {
                return NameDict[language];
            }
            return Name;
        }

        public bool Is3DScene => Category?.Equals("3D") ?? false;
    }
}
