/*
 * Wraps Newtonsoft.Json to load, save and read values out of JObjects, and adds a brace counter
 * over raw bytes. The load and save methods catch exceptions, log them with LogHelper and report
 * failure through a bool, with default(T) as the out value. The JObject getters return a default
 * for a missing key, but GetJObjByKey and GetJArrayByKey throw when the value cannot be parsed,
 * and every getter throws on a null JObject.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// Json帮助类
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// 从字符串中加载Json
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonValue"></param>
        /// <param name="jsonObj"></param>
        /// <returns></returns>
        public static bool LoadJsonFromString<T>(string jsonValue, out T jsonObj)
        {
            jsonObj = default(T);
            // A null or empty string is not logged; it only returns false.
            if (!string.IsNullOrEmpty(jsonValue))
            {
                try
                {
                    jsonObj = JsonConvert.DeserializeObject<T>(jsonValue);
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }

            return false;
        }

        /// <summary>
        /// 从json文件中加载
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonPath"></param>
        /// <param name="jsonObj"></param>
        /// <returns></returns>
        public static bool LoadJsonFromFile<T>(string jsonPath, out T jsonObj)
        {
            jsonObj = default(T);
            // A missing file returns false without a log entry; only read and parse errors are
            // logged.
            if (File.Exists(jsonPath))
            {
                try
                {
                    jsonObj = JsonConvert.DeserializeObject<T>(File.ReadAllText(jsonPath));
                    return true;
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }
            return false;
        }

        /// <summary>
        /// 保存json字符串
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonPath"></param>
        /// <param name="jsonObj"></param>
        /// <returns></returns>
        public static bool WriteJson<T>(string jsonPath, T jsonObj)
        {
            //确保目录存在
            try
            {
                var dir = Path.GetDirectoryName(jsonPath);
                // Path.GetDirectoryName yields an empty string for a bare file name, so no
                // directory is created and the file is written relative to the current directory.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                //序列化
                var jsonObjStr = JsonConvert.SerializeObject(jsonObj);
                // File.WriteAllText replaces any existing file in full.
                File.WriteAllText(jsonPath, jsonObjStr);
                return true;
            }
            catch(Exception e)
            {
                LogHelper.LogError(e);
            }

            return false;
        }


        /// <summary>
        ///  根据key获取次级json字符串中字符串value
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetJObjStrValByKey(JObject jObj, string key)
        {
            string val = string.Empty;
            JToken token;
            if (jObj.TryGetValue(key, out token))
            {
                // The token's ToString is returned, so a nested object or array comes back as its
                // JSON text rather than as a plain value.
                val = jObj[key].ToString();
            }

            return val;
        }

        /// <summary>
        /// 从Json里获取int
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static int GetJObjIntValByKey(JObject jObj, string key)
        {
            var val = default(int);
            JToken token;
            if (jObj.TryGetValue(key, out token))
            {
                // A missing key or a value that does not parse as an int leaves val at 0, which
                // cannot be told apart from a real 0.
                int.TryParse(jObj[key].ToString(), out val);
            }

            return val;
        }

        /// <summary>
        /// 根据key获取obj
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static JObject GetJObjByKey(JObject jObj, string key)
        {
            JObject obj = null;
            JToken token;
            if (jObj.TryGetValue(key, out token))
            {
                var objStr = jObj[key].ToString();
                // The value makes a round trip through text, and JObject.Parse throws
                // JsonReaderException when it is an array, a string or any other non-object.
                obj = JObject.Parse(objStr);
            }

            return obj;
        }
        
        /// <summary>
        /// 从Json里获得float值
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static float GetJObjFloatValByKey(JObject jObj, string key)
        {
            var val = 0.0f;
            JToken token;
            if (jObj.TryGetValue(key, out token))
            {
                float.TryParse(jObj[key].ToString(), out val);
            }

            return val;
        }

        /// <summary>
        /// 根据key获取json数数
        /// </summary>
        /// <param name="jObj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static JArray GetJArrayByKey(JObject jObj, string key)
        {
            JArray jsonArray = null;
            JToken token;
            if (jObj.TryGetValue(key, out token))
            {
                LogHelper.Log("cls:JsonHelper func:GetObjByKey info: obj json " + jObj[key].ToString());
                // As in GetJObjByKey, the value is parsed again from its text, and a value that is
                // not an array makes JArray.Parse throw.
                jsonArray = JArray.Parse(jObj[key].ToString());
            }

            return jsonArray;
        }

        /// <summary>
        /// 获取一段json的长度
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static int GetJsonLength(int startIndex, byte[] data)
        {
            // The result is the index of the byte that closes the object opened at startIndex, not
            // a count; it is -1 when the data ends first or the arguments are out of range.
            int length = -1;
            if (null == data || startIndex < 0 || startIndex > data.Length)
                return length;
            int matchCount = 0;
            for (int i = startIndex; i < data.Length; ++i)
            {
                if (data[i] == '{')
                {
                    matchCount++;
                }
                else if (data[i] == '}')
                {
                    matchCount--;
                }

                // Example: for "{a{b}}" read from 0 the count runs 1, 1, 2, 2, 1, 0, so 5 is
                // returned; a first byte that is neither '{' nor '}' leaves the count at 0 and
                // returns startIndex itself.
                if (matchCount == 0)
                {
                    return i;
                }
            }

            return length;
        }
    }
}
