/*
 * Reads a theme config item's JSON fields. ParseConfigData takes Category, SceneType and
 * TransitionTypes by property name, and sets a property to null when its key is absent. It returns
 * true only when the JSON parses into an object. Empty input or a parse exception is logged and
 * returns false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SylaTec
{
    public class ThemeConfig : BaseConfigItem
    {
        public const int CurrentVersion = 1;

        public string Category { get; protected set; }
        public string SceneType { get; protected set; }
        public List<string> TransitionTypes { get; protected set; }

        /// <summary>
        /// Falls back to Id when Data.Name is null or empty.
        /// </summary>
        public string FileName => string.IsNullOrEmpty(Data.Name) ? Id : Data.Name;

        protected override bool ParseConfigData(string json)
        {
            var suc = false;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    // JObject.Parse throws on invalid JSON or a non-object root. That exception is
                    // caught below and makes the result false.
                    var data = JObject.Parse(json);
                    if (null != data)
                    {
                        Category = data[nameof(Category)]?.ToString();
                        SceneType = data[nameof(SceneType)]?.ToString();
                        // ToObject throws when the value is not convertible to a string list, for
                        // example a number. The catch then returns false, and Category and
                        // SceneType keep the values already assigned.
                        TransitionTypes = data[nameof(TransitionTypes)]?.ToObject<List<string>>();

                        suc = true;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError($"{GetType()} {Id} ParseConfigData Error: {ex}");
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} {Id} ParseConfigData Error: json is null");
            }


            return suc;
        }
    }
}
