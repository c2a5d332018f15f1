// The project's own conversion of slide data to and from its saved JSON form (Newtonsoft.Json).
using System;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// Slide data to JSON and back. A member whose declared type is a base class or an interface
    /// (a page's items, a fill, a hyperlink) carries its type name, so it is read back as the type
    /// it was written from.
    /// </summary>
    public static class DataConvertUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ContractResolver = new DataContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>
        /// The JSON form of an object; empty for null or when it cannot be written (logged).
        /// </summary>
        public static string ConvertInstanceToJsonString(object instance)
        {
            if (instance == null)
            {
                return string.Empty;
            }
            try
            {
                return JsonConvert.SerializeObject(instance, typeof(object), settings);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("ConvertInstanceToJsonString {0}: {1}", instance.GetType(), e.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads a T from its JSON form. Empty text, broken JSON or a type name that is not known or
        /// not of the declared type gives null (logged).
        /// </summary>
        public static T ConvertJsonStringToInstance<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("ConvertJsonStringToInstance {0}: {1}", typeof(T), e.Message));
                return default(T);
            }
        }

        /// <summary>
        /// A deep copy of an object through its JSON form, of the same type as the source.
        /// </summary>
        public static object ConvertToInstance(object instance)
        {
            if (instance == null)
            {
                return null;
            }
            try
            {
                string json = JsonConvert.SerializeObject(instance, typeof(object), settings);
                return JsonConvert.DeserializeObject(json, instance.GetType(), settings);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("ConvertToInstance {0}: {1}", instance.GetType(), e.Message));
                return null;
            }
        }
    }
}
