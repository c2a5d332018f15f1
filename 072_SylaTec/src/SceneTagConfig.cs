/*
 * Holds the scene tag configuration parsed from JSON: a category list, a map from category to
 * style tags, a list of languages, and a map from tag to names per language. GetCategoryList and
 * GetStyleDict turn tag keys into TagInfo pairs named for the requested language. When no name is
 * found for that language, they fall back to the key itself.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace SylaTec
{
    /// <summary>
    /// 场景类型配置
    /// </summary>
    public class SceneTagConfig : BaseConfigItem
    {
        private List<string> _categoryList;
        private Dictionary<string, List<string>> _styleDict;

        private List<string> _languageTypeList;
        private Dictionary<string, List<string>> _multiLanguageDict;

        public const int CurrentVersion = 1;

        public List<TagInfo> GetCategoryList(string language)
        {
            // Missing data yields an empty list, not null.
            var categoryList = new List<TagInfo>();
            if (_categoryList != null)
            {
                var index = GetLanguageTypeIndex(language);
                _categoryList.ForEach(type =>
                {
                    var tag = new TagInfo()
                    {
                        Type = type,
                        Name = GetLanguageName(type, index),
                    };
                    categoryList.Add(tag);
                });
            }
            return categoryList;
        }

        public Dictionary<TagInfo, List<TagInfo>> GetStyleDict(string language)
        {
            var styleDict = new Dictionary<TagInfo, List<TagInfo>>();
            if (_styleDict != null)
            {
                var index = GetLanguageTypeIndex(language);
                foreach (var pair in _styleDict)
                {
                    List<TagInfo> styles = new List<TagInfo>();
                    pair.Value.ForEach(type =>
                    {
                        var tag = new TagInfo()
                        {
                            Type = type,
                            Name = GetLanguageName(type, index),
                        };
                        styles.Add(tag);
                    });
                    var categoty = new TagInfo()
                    {
                        Type = pair.Key,
                        Name = GetLanguageName(pair.Key, index),
                    };
                    // TagInfo does not override equality, so each call builds distinct key
                    // objects. A new TagInfo with the same Type will not find an entry, so the
                    // result is for enumeration.
                    styleDict[categoty] = styles;
                }
            }
            return styleDict;
        }

        private int GetLanguageTypeIndex(string language)
        {
            // Gives -1 when no language list was parsed or the language is not in it.
            return _languageTypeList?.IndexOf(language) ?? -1;
        }

        private string GetLanguageName(string key, int index)
        {
            // The key is returned unless a name exists at the language's index. For example, with
            // languages ["a", "b"] and names ["A", "B"] for a key, language "b" gives "B" and an
            // unknown language gives the key.
            string name = key;
            if (_multiLanguageDict != null && _multiLanguageDict.ContainsKey(key))
            {
                var list = _multiLanguageDict[key];
                if (list != null && index >= 0 && list.Count > index)
                {
                    name = list[index];
                }
            }
            return name;
        }

        protected override bool ParseConfigData(string json)
        {
            var isParseSuccess = false;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var jObject = JObject.Parse(json);
                    if (jObject != null)
                    {
                        // Each list or map is replaced on a successful parse and becomes null when
                        // its key is absent.
                        _categoryList = jObject["CategoryList"]?.ToObject<List<string>>();
                        _styleDict = jObject["StyleDict"]?.ToObject<Dictionary<string, List<string>>>();
                        _languageTypeList = jObject["LanguageTypeList"]?.ToObject<List<string>>();
                        _multiLanguageDict = jObject["MultiLanguageDict"]?.ToObject<Dictionary<string, List<string>>>();
                        isParseSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError($"{GetType()} ParseConfigData Error: {e}");
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} ParseConfigData Error: json is null");
            }
            return isParseSuccess;
        }

        public class TagInfo
        {
            public string Type;
            public string Name;
        }
    }
}
