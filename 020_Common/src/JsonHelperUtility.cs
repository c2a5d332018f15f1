/*
 * Reads and writes JSON for the rest of the program through two libraries. LitJson's JsonMapper
 * backs ToJson, ToJsonFile and ParseFromJson, while Newtonsoft's JsonConvert backs the load and
 * write helpers, so a type must suit whichever library the chosen method uses. The load and write
 * helpers catch failures instead of throwing. They report them through LogHelper.Error or an error
 * callback, and signal the outcome by a bool or by the callback. The JObject helpers each read one
 * key and fall back to an empty string, 0 or null when the key is absent.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Common
{
	public class JsonHelperUtility
	{
		/// <summary>
		/// 将object转为json字符串(LiJson)
		/// </summary>
		/// <param name="obj">要转为json的object</param>
		/// <returns></returns>
		public static string ToJson(object obj)
		{
			return JsonMapper.ToJson(obj);
		}

		/// <summary>
		/// 将数据存储到本地文件
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="path"></param>
		public static void ToJsonFile(object obj, string path)
		{
			// Serialization runs before the file is opened, so a serializer exception leaves any
			// existing file at the path untouched. FileMode.Create below truncates an existing
			// file or creates a new one.
			string Json = ToJson(obj); //放在using外面，确保流已经被关闭了
			// 创建文件
			using (FileStream stream = new FileStream(path, FileMode.Create))
			{
				char[] chars = Json.ToCharArray();
				// 字符数组转字节数组
				byte[] bytes = new byte[Encoding.UTF8.GetByteCount(chars)];
				Encoder encoder = Encoding.UTF8.GetEncoder();
				encoder.GetBytes(chars, 0, chars.Length, bytes, 0, true);
				// 将字符串写到文件
				stream.Write(bytes, 0, bytes.Length);
				stream.Flush();
				stream.Close();
			}
		}

		/// <summary>
		/// 将LitJson的数据结构，转换到具体类的数据上
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="jsonStr"></param>
		/// <returns></returns>
		public static T ParseFromJson<T>(string jsonStr)
		{
			// No catch here, so malformed JSON or a shape that does not fit T throws to the
			// caller, unlike LoadJsonFromString.
			T result = JsonMapper.ToObject<T>(jsonStr);

			return result;
		}
        /// <summary>
        /// 将json数据转换为具体类型的集合实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonValue"></param>
        /// <param name="jsonObj"></param>
        /// <returns></returns>
        public static bool LoadJsonFromString<T>(string jsonValue, out T jsonObj)
        {
            // jsonObj stays default(T) on every false return, both for null or empty input and for
            // a parse failure.
            jsonObj = default(T);
            if (!string.IsNullOrEmpty(jsonValue))
            {
                try
                {
                    jsonObj = JsonConvert.DeserializeObject<T>(jsonValue);
                    return true;
                }
                catch (Exception e)
                {
                    // Failures are written to the log file at LogHelper's Exception level and
                    // swallowed, so the caller only sees false.
                    LogHelper.Error(e);
                }
            }
            return false;
        }
        public static void LoadJsonFromFile<T>(string jsonPath, Action<T> callback, Action<string> error = null)
        {
            // For a missing file only the error callback runs; callback is not invoked at all.
            if (File.Exists(jsonPath))
            {
                T jsonObj = default(T);
                try
                {
                    jsonObj = JsonConvert.DeserializeObject<T>(File.ReadAllText(jsonPath));
                }
                catch (Exception e)
                {
                    if (error != null)
                    {
                        error(e.Message);
                    }

                }
                finally
                {
                    // This runs in finally, so callback also fires after a parse failure. In that
                    // case it receives default(T), after error has already been called, so callers
                    // must tolerate a default value.
                    if (callback != null)
                        callback(jsonObj);
                }
            }
            else
            {
                if (error != null)
                {
                    error("json File not exist:" + jsonPath);
                }
            }
        }
        public static bool WriteJson<T>(string jsonPath, T jsonObj)
        {
            try
            {
                // Path.GetDirectoryName gives an empty string for a bare file name such as
                // "a.json". In that case no folder is created and the relative path is resolved
                // against the current directory.
                var dirName = Path.GetDirectoryName(jsonPath);
                if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
                    Directory.CreateDirectory(dirName);
                string jsonStr = JsonConvert.SerializeObject(jsonObj);
                // Overwrites any existing file completely; the text comes from Newtonsoft, not
                // LitJson.
                File.WriteAllText(jsonPath, jsonStr);
                return true;
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
            return false;
        }

        /// <summary>
        /// 根据Key获取JObject里面的string值
        /// </summary>
        /// <returns>The jobjstr valby key.</returns>
        /// <param name="jObj">Jobj.</param>
        /// <param name="key">Key.</param>
        public static string GetJObjStrValByKey(JObject jObj, string key)
        {
            string val = string.Empty;
            JToken jToken;
            if (jObj.TryGetValue(key, out jToken))
            {
                // JToken.ToString gives the raw text for a string value but formatted JSON for
                // objects and arrays.
                val = jObj[key].ToString();
            }

            return val;
        }

        /// <summary>
        /// 根据Key获取JObject里面的int值
        /// </summary>
        public static int GetJObjIntValByKey(JObject jObj, string key)
        {
            int val = 0;
            JToken jToken;
            if (jObj.TryGetValue(key, out jToken))
            {
                // A value that is present but not an integer, e.g. 12.5 or "abc", fails TryParse
                // and leaves val at 0, the same result as a missing key.
                int.TryParse(jObj[key].ToString(), out val);
            }

            return val;
        }

        /// <summary>
        /// 根据Key获取JObject里面的JObject值
        /// </summary>
        public static JObject GetJObjByKey(JObject jObj, string key)
        {
            JObject val = null;
            JToken jToken;
            if (jObj.TryGetValue(key, out jToken))
            {
                //使用JObject.Parser而不是直接jObj[key]，意在使得方法具有普适性，如输入参数不是JObject
                val = JObject.Parse(jObj[key].ToString());
            }

            return val;
        }

        public static JArray GetJArrayByKey(JObject jObj, string key)
        {
            JArray val = null;
            JToken jToken;
            if (jObj.TryGetValue(key, out jToken))
            {
                // Writes the raw value to the Unity console on every call, before parsing.
                Debug.Log("## Uni Output ## cls:JsonHelper func:GetObjByKey info: obj json " + jObj[key].ToString());
                // Like GetJObjByKey, this returns a detached copy; JArray.Parse throws if the
                // value is not a JSON array.
                val = JArray.Parse(jObj[key].ToString());
            }

            return val;
        }
    }
}
