/*
 * Wraps Newtonsoft.Json for config use. Strings are packed into a JSON array, text read through
 * FileHelper.ReadAllText is parsed into a JObject or a typed object, and objects are serialized
 * and written through FileHelper.WriteAllText. Errors are logged rather than thrown.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SylaTec
{
    /// <summary>
    /// Json相关功能,现在的是用Newtonsoft.Json。
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// 将字符串数组打包成Json格式字符串
        /// 如：strs="Item1","Item2",key="childs"
        /// 返回{"childs":["Item1","Item2"]}
        /// </summary>
        /// <param name="strs">字符串类型数组</param>
        /// <returns></returns>
        public static string PackArray2Json(string[] strs, string key)
        {
            string msg = string.Empty;
            if (strs == null)
            {
                // Null input gives an empty string; an empty array gives [] or an object holding
                // [].
                return msg;
            }

            JObject obj = new JObject();
            JArray jarrayItem = new JArray();
            for (int i = 0; i < strs.Length; i++)
            {
                jarrayItem.Add(strs[i]);
            }
            // JToken.ToString writes indented JSON, so the result spans several lines, unlike the
            // compact summary example.
            msg = jarrayItem.ToString();

            // 若属性Key有效时
            if (!string.IsNullOrEmpty(key))
            {
                // Only reached with a non-empty key; otherwise the bare array text from above is
                // returned.
                obj[key] = jarrayItem;
                msg = obj.ToString();
            }
            return msg;
        }

        /// <summary>
        /// 加载Json配置，Json文件找不到时返回null
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>JSON对象</returns>
        public static JObject ParseConfig(string path)
        {
            JObject obj = null;

            string msg = FileHelper.ReadAllText(path);
            if (!string.IsNullOrEmpty(msg))
            {
                try
                {
                    // Throws, and so logs and returns null, when the text is not a JSON object,
                    // such as a top-level array.
                    obj = JObject.Parse(msg);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
            return obj;
        }


        /// <summary>
        /// 加载Json配置，Json文件找不到时返回默认值
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>JSON对象</returns>
        public static TData LoadConfig<TData>(string path)
        {
            // Missing files, empty text and parse errors all return default(TData), which is null
            // for reference types.
            TData obj = default(TData);
            string msg = FileHelper.ReadAllText(path);
            if (!string.IsNullOrEmpty(msg))
            {
                try
                {
                    obj = JsonConvert.DeserializeObject<TData>(msg);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
            return obj;
        }

        /// <summary>
        /// 保存Json配置
        /// </summary>
        /// <param name="data">对象</param>
        /// <param name="path">路径</param>
        public static void SaveConfig(object data, string path)
        {
            if (data == null || string.IsNullOrEmpty(path)) return;
            try
            {
                string text = JsonConvert.SerializeObject(data);
                // WriteAllText applies its own rules, so nothing is saved off Windows unless the
                // path lies under the persistent data path.
                FileHelper.WriteAllText(path, text);
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }

    }
}
