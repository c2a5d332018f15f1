/*
 * Static helpers that pass JSON text to and from Unity's JsonUtility.
 */
using LitJson;
using UnityEngine;

namespace FrameworkCore.VLSerialize
{
    public class VLJsonUtils
    {
        /// <summary>
        /// Reads the file with the LitJson extension, turns the tree back into text and parses that
        /// with JsonUtility. T must therefore be a type JsonUtility can fill from a JSON object.
        /// </summary>
        public static T FromLocalJson<T>(string path)
        {
            return FromJson<T>(JsonDataExtensions.ReadFromFile(path).ToJson());
        }

        public static object FromJson(string json, System.Type type)
        {
            return JsonUtility.FromJson(json, type);
        }

        public static T FromJson<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }

        public static void FromJsonOverwrite(object json, object objectToOverwrite)
        {
            // The json argument is cast to string, so passing any other type throws
            // InvalidCastException.
            JsonUtility.FromJsonOverwrite((string)json, objectToOverwrite);
        }

        /// <summary>
        /// 函数说明：对象转字符串
        /// </summary>
        /// <param name="obj">需要对象</param>
        /// <returns></returns>
        public static string ToJson(object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        /// <summary>
        /// 函数说明：对象转字符串
        /// </summary>
        /// <param name="obj">需要对象</param>
        /// <returns></returns>
        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonUtility.ToJson(obj, prettyPrint);
        }

    }
}
