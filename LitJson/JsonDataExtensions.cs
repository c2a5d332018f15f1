// The JsonData members that the project's renamed LitJson copies (MyLitJson, LITJson, FrameworkCore.Serialize.LitJson, RallaTor.Json
// and the pieces inside 007 and 093) had and the LitJson package lacks, written once over the package's JsonData.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LitJson
{
    public static class JsonDataExtensions
    {
        /// <summary>
        /// A new, empty JSON object.
        /// </summary>
        public static JsonData CreateEmptyObj()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        /// <summary>
        /// The parsed file, or null when it is missing or is not JSON.
        /// </summary>
        public static JsonData ReadFromFile(string path)
        {
            try
            {
                return JsonMapper.ToObject(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the JSON text; false when the file cannot be written.
        /// </summary>
        public static bool WriteToFile(this JsonData data, string path)
        {
            try
            {
                File.WriteAllText(path, data.ToJson());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True for null, a value of no type, and an object or array with no entries.
        /// </summary>
        public static bool IsNullOrEmpty(JsonData data)
        {
            if (data == null || data.GetJsonType() == JsonType.None)
            {
                return true;
            }
            return (data.IsObject || data.IsArray) && data.Count == 0;
        }

        public static bool IsEmpty(this JsonData data)
        {
            return IsNullOrEmpty(data);
        }

        public static string AsString(this JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            object value = Value(data);
            return value == null ? data.ToJson() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static bool AsBool(this JsonData data)
        {
            return Convert.ToBoolean(Value(data), CultureInfo.InvariantCulture);
        }

        public static int AsInt(this JsonData data)
        {
            return Convert.ToInt32(Value(data), CultureInfo.InvariantCulture);
        }

        public static uint AsUint(this JsonData data)
        {
            return Convert.ToUInt32(Value(data), CultureInfo.InvariantCulture);
        }

        public static long AsLong(this JsonData data)
        {
            return Convert.ToInt64(Value(data), CultureInfo.InvariantCulture);
        }

        public static float AsFloat(this JsonData data)
        {
            return Convert.ToSingle(Value(data), CultureInfo.InvariantCulture);
        }

        public static double AsDouble(this JsonData data)
        {
            return Convert.ToDouble(Value(data), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds a new entry to an object (a key it already has throws), as IDictionary.Add does.
        /// </summary>
        public static void Add(this JsonData data, string key, JsonData value)
        {
            ((IDictionary)data).Add(key, value);
        }

        /// <summary>
        /// Whether an object has the key.
        /// </summary>
        public static bool Contains(this JsonData data, string key)
        {
            return data.ContainsKey(key);
        }

        /// <summary>
        /// An object's entries in their order; nothing for any other value.
        /// </summary>
        public static List<KeyValuePair<string, JsonData>> ObjectList(this JsonData data)
        {
            List<KeyValuePair<string, JsonData>> entries = new List<KeyValuePair<string, JsonData>>();
            if (data != null && data.IsObject)
            {
                foreach (string key in data.Keys)
                {
                    entries.Add(new KeyValuePair<string, JsonData>(key, data[key]));
                }
            }
            return entries;
        }

        /// <summary>
        /// The scalar a value holds (a number as parsed, a string, a bool); null for none, an object or an array.
        /// </summary>
        private static object Value(JsonData data)
        {
            IJsonWrapper value = data;
            switch (data == null ? JsonType.None : data.GetJsonType())
            {
                case JsonType.String: return value.GetString();
                case JsonType.Int: return value.GetInt();
                case JsonType.Long: return value.GetLong();
                case JsonType.Double: return value.GetDouble();
                case JsonType.Boolean: return value.GetBoolean();
                default: return null;
            }
        }
    }
}
