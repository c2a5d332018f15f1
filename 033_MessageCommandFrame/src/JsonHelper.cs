/*
 * Static JSON helpers built on two libraries: LitJson's JsonMapper for object mapping and file
 * writing, and Newtonsoft.Json for loading, writing and JObject key lookups. The Load and Write
 * methods catch exceptions, log them and report failure through a bool, leaving any out value at
 * its default. The JObject getters return empty, zero or null for a missing key instead of
 * throwing.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;


namespace MessageCommandFrame
{
    public class JsonHelper
    {
        
        public static string ToJson(object obj)
        {
            return JsonMapper.ToJson(obj);
        }

        public static void ToJsonFile(object obj,string path)
        {
            // FileMode.Create creates or truncates the file, and the text is written as UTF-8 with
            // no byte order mark.
            string tempStr = JsonMapper.ToJson(obj);
            FileStream fileStream = new FileStream(path, FileMode.Create);
            char[] data = tempStr.ToCharArray();
            // The buffer is sized by the UTF-8 byte count, since non-ASCII characters take
            // more than one UTF-8 byte.
            byte[] bytes = new byte[Encoding.UTF8.GetByteCount(data)];
            Encoder encoder = Encoding.UTF8.GetEncoder();
            // flush set to true ends the encoder state, so no partial character is held back.
            encoder.GetBytes(data, 0, data.Length, bytes, 0, true);
            fileStream.Write(bytes, 0, bytes.Length);
            fileStream.Flush();
            fileStream.Close();
        }



        public static T ParseFromJson<T>(string jsonStr)
        {
            T jsonObj = JsonMapper.ToObject<T>(jsonStr);
            return jsonObj;
        }

        public static JsonData FromJson(string jsonStr)
        {
            return JsonMapper.ToObject(jsonStr);
        }

        public static T ParseFromJsonFile<T>(string filePath)
        {
            StreamReader sr = new StreamReader(filePath, Encoding.UTF8);
            T jsonObj = JsonMapper.ToObject<T>(sr.ReadToEnd());
            return jsonObj;
        }


        /// <summary>
        /// Json string to Json Object
        /// </summary>
        public static bool LoadJsonFromString<T>(string jsonValue, out T jsonObj)
        {
            // An out parameter must be assigned on every path, so it is set first to cover the
            // empty-string and exception paths.
            jsonObj = default(T);
            if (!String.IsNullOrEmpty(jsonValue))
            {
                try
                {
                    // Malformed JSON or a type mismatch is logged and returns false, with jsonObj
                    // left at its default.
                    jsonObj = JsonConvert.DeserializeObject<T>(jsonValue);
                    return true;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }
            return false;
        }

        /// <summary>
        /// Json file to Json Object
        /// </summary>
        public static bool LoadJsonFromFile<T>(string jsonPath, out T jsonObj)
        {

            jsonObj = default(T);
            // A missing file returns false without any log entry, whereas read or parse errors are
            // logged.
            if (File.Exists(jsonPath))
            {
                string jsonValue;
                try
                {
                    jsonValue = System.IO.File.ReadAllText(jsonPath);
                    jsonObj = JsonConvert.DeserializeObject<T>(jsonValue);
                    return true;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }

            }
            return false;
        }
        /// <summary>
        /// Write Json file with Json object.
        /// </summary>
        public static bool WriteJson<T>(string jsonPath, T jsonObj)
        {
            try
            {
                // GetDirectoryName is empty for a bare file name, so nothing is created and the
                // current directory is used.
                var dir = Path.GetDirectoryName(jsonPath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var res = JsonConvert.SerializeObject(jsonObj);
                // WriteAllText overwrites any existing file at the path.
                File.WriteAllText(jsonPath, res);
                return true;

            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return false;
        }

        public static string GetJObjStrValByKey(JObject jObj, string key)
        {
            string val = string.Empty;
            JToken tmpToken;
            // TryGetValue only tests whether the key is present; the value is read again through
            // the indexer. A JSON null value yields an empty string.
            if (jObj.TryGetValue(key, out tmpToken))
            {
                val = jObj[key].ToString();
            }
            return val;
        }

        public static int GetJObjIntValByKey(JObject jObj, string key)
        {
            int val = 0;
            JToken tmpToken;
            if (jObj.TryGetValue(key, out tmpToken))
            {
                // TryParse leaves val at 0 on failure, so "12" gives 12 while "abc" or 1.5 gives
                // 0.
                Int32.TryParse(jObj[key].ToString(), out val);
            }
            return val;
        }
        public static JObject GetJObjByKey(JObject jObj, string key)
        {
            JObject ret = null;
            JToken tmpToken;
            if (jObj.TryGetValue(key, out tmpToken))
            {
                // The token is re-serialized and parsed, so the result is a separate JObject, and
                // a non-object value throws.
                ret = JObject.Parse(jObj[key].ToString());
            }
            return ret;
        }

        public static JArray GetJArrayByKey(JObject jObj, string key)
        {
            JArray ret = null;
            JToken tmpToken;
            if (jObj.TryGetValue(key, out tmpToken))
            {
                Debug.Log("## Uni Output ## cls:JsonHelper func:GetObjByKey info: obj json " + jObj[key].ToString());
                // Uses the same re-parse as GetJObjByKey after logging the raw text; a non-array
                // value throws.
                ret = JArray.Parse(jObj[key].ToString());
            }
            return ret;
        }
    }

}
