/*
 * Sends HTTP GET and POST requests through Unity's WWW on pooled MonoBehaviour objects, and stores
 * vectors and arrays in PlayerPrefs as delimited strings. SeverManager builds either a query
 * string or a WWWForm and picks an idle HttpHelperItem, creating a new GameObject when none is
 * free. The item runs a coroutine that waits for the response and passes its callback the bytes,
 * the text or the string "error". PlayerPrefsX joins values with '|' on write and splits them
 * again on read, using a newline by default for string arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace EltaTix
{
    #region class HttpHelperItem
    /// <summary>
    /// Runs one request at a time; its isDone flag tells SeverManager.GetOrCreateItem whether it
    /// may be reused.
    /// </summary>
    class HttpHelperItem : MonoBehaviour
    {
        /// <summary>
        /// Set false when a request starts and true only after the callback has returned; it is
        /// false on a new item.
        /// </summary>
        public bool isDone;
        Action<object> callback;
        string responseType;
        string url;
        WWWForm formData;
        /// <summary>
        /// Overwrites the stored request fields, so call it only on a new item or one whose isDone
        /// is true.
        /// </summary>
        public void Request(string url, WWWForm formData, Action<object> callback, string responseType)
        {
            this.callback = callback;
            this.responseType = responseType;
            this.url = url;
            this.formData = formData;

            isDone = false;
            StartCoroutine(StartRequest(url, formData));
        }

        private IEnumerator StartRequest(string url, WWWForm formData)
        {
            // A null form makes a GET request, and a non-null form makes a POST.
            var www = formData == null ? new WWW(url) : new WWW(url, formData);
            yield return www;

            // Success means no error text. On failure the callback receives the literal string
            // "error", which callers compare against.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                // A responseType that matches neither constant gets no callback, though isDone is
                // still set afterwards.
                if (responseType == ResponseTypeInfo.BYTE)
                {
                    if (callback != null) callback(www.bytes);
                }
                else if (responseType == ResponseTypeInfo.TEXT)
                {
                    if (callback != null) callback(www.text);
                }
            }
            else
            {
                if (callback != null) callback("error");
            }
            www.Dispose();
            StopCoroutine("StartRequest");
            // Set after the callback, so a request started from inside the callback gets a
            // different item.
            isDone = true;
        }
    }
    #endregion

    #region PlayerPrefsX
    /// <summary>
    /// Thin wrappers over PlayerPrefs plus helpers that store a vector or an array as a single
    /// string.
    /// </summary>
    class PlayerPrefsX
    {
        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(key);
        }

        public static bool SetVector3(string key, Vector3 vector)
        {
            // Stored as "x|y|z" through SetFloatArray.
            return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
        }
        public static Vector3 GetVector3(string key)
        {
            float[] floatArray = GetFloatArray(key);
            // A missing key gives an empty array and therefore Vector3.zero; any elements beyond
            // the third are ignored.
            if (floatArray.Length < 3) return Vector3.zero;

            return new Vector3(floatArray[0], floatArray[1], floatArray[2]);
        }

        /// <summary>
        /// Empty input stores nothing and returns false. For example, {true, false} is stored as
        /// "True|False".
        /// </summary>
        public static bool SetBoolArray(string key, params bool[] boolArray)
        {
            if (boolArray.Length == 0)
                return false;

            StringBuilder stringBuilder = new StringBuilder();
            // Every element except the last is followed by a separator, so the string never ends
            // with '|'.
            for (int i = 0; i < boolArray.Length - 1; i++)
                stringBuilder.Append(boolArray[i]).Append("|");
            stringBuilder.Append(boolArray[boolArray.Length - 1]);
            try
            {
                PlayerPrefs.SetString(key, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        public static bool[] GetBoolArray(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                // Splits on '|'; a stored piece that isn't "True" or "False" in some letter case
                // makes Convert.ToBoolean throw.
                string[] stringArray = PlayerPrefs.GetString(key).Split("|"[0]);
                bool[] boolArray = new bool[stringArray.Length];
                for (int index = 0; index < stringArray.Length; ++index)
                    boolArray[index] = Convert.ToBoolean(stringArray[index]);
                return boolArray;
            }
            else
                return new bool[0];
        }
        /// <summary>
        /// Defaults apply only when the key is absent. A present key returns the stored length,
        /// whatever defaultSize is.
        /// </summary>
        public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
        {
            if (PlayerPrefs.HasKey(key))
                return GetBoolArray(key);
            bool[] boolArray = new bool[defaultSize];
            for (int index = 0; index < defaultSize; ++index)
                boolArray[index] = defaultValue;
            return boolArray;
        }
        public static bool SetIntArray(string key, params int[] intArray)
        {
            if (intArray.Length == 0)
                return false;

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < intArray.Length - 1; i++)
                stringBuilder.Append(intArray[i]).Append("|");
            stringBuilder.Append(intArray[intArray.Length - 1]);
            try
            {
                PlayerPrefs.SetString(key, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        public static int[] GetIntArray(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                string[] stringArray = PlayerPrefs.GetString(key).Split("|"[0]);
                int[] intArray = new int[stringArray.Length];
                for (int index = 0; index < stringArray.Length; ++index)
                    intArray[index] = Convert.ToInt32(stringArray[index]);
                return intArray;
            }
            else
                return new int[0];
        }

        public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
        {
            if (PlayerPrefs.HasKey(key))
                return GetIntArray(key);
            int[] intArray = new int[defaultSize];
            for (int index = 0; index < defaultSize; ++index)
                intArray[index] = defaultValue;
            return intArray;
        }
        public static bool SetFloatArray(string key, params float[] floatArray)
        {
            if (floatArray.Length == 0)
                return false;

            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < floatArray.Length - 1; i++)
                stringBuilder.Append(floatArray[i]).Append("|");
            // Writing the floats and reading them back with Convert.ToSingle both use the current
            // culture's number format.
            stringBuilder.Append(floatArray[floatArray.Length - 1]);
            try
            {
                PlayerPrefs.SetString(key, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        public static float[] GetFloatArray(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                string[] strArray = PlayerPrefs.GetString(key).Split("|"[0]);
                float[] floatArray = new float[strArray.Length];
                for (int index = 0; index < strArray.Length; ++index)
                    floatArray[index] = Convert.ToSingle(strArray[index]);
                return floatArray;
            }
            else
                return new float[0];
        }

        public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
        {
            if (PlayerPrefs.HasKey(key))
                return GetFloatArray(key);

            float[] floatArray = new float[defaultSize];
            for (int i = 0; i < defaultSize; ++i)
                floatArray[i] = defaultValue;
            return floatArray;
        }
        public static bool SetStringArray(string key, char separator, params string[] stringArray)
        {
            if (stringArray.Length == 0)
                return false;

            try
            {
                // An element that contains the separator comes back as extra elements when it is
                // read.
                PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
        public static bool SetStringArray(string key, params string[] stringArray)
        {
            // Newline is the default separator, matching the one-argument GetStringArray.
            if (!SetStringArray(key, "\n"[0], stringArray))
                return false;
            return true;
        }

        public static string[] GetStringArray(string key, char separator)
        {
            if (PlayerPrefs.HasKey(key))
                return PlayerPrefs.GetString(key).Split(separator);
            return new string[0];
        }

        public static string[] GetStringArray(string key)
        {
            if (PlayerPrefs.HasKey(key))
                return PlayerPrefs.GetString(key).Split("\n"[0]);
            return new string[0];
        }

        public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
        {
            // Unlike GetStringArray(key), a missing key here yields defaultSize copies of
            // defaultValue.
            if (PlayerPrefs.HasKey(key))
                return PlayerPrefs.GetString(key).Split(separator);
            string[] strArray = new string[defaultSize];
            for (int index = 0; index < defaultSize; ++index)
                strArray[index] = defaultValue;
            return strArray;
        }

        public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
        {
            return GetStringArray(key, "\n"[0], defaultValue, defaultSize);
        }
    }
    #endregion

    /// <summary>
    /// Static front end that builds requests and hands them to pooled HttpHelperItems.
    /// </summary>
    class SeverManager
    {
        /// <summary>
        /// Items are never removed, so the pool grows to the largest number of requests that ran at
        /// the same time.
        /// </summary>
        private static IList<HttpHelperItem> poolItemList = new List<HttpHelperItem>();

        public static void PostRequest(string url, Dictionary<string, object> formData, Action<object> callback, string responseType,string fileName)
        {
            HttpHelperItem item = GetOrCreateItem();
            // fileName is used only as the upload name for byte[] form values.
            item.Request(url, CreatePostData(formData, fileName), callback, responseType);
        }

        public static void GetRequest(string url, Dictionary<string, object> formData, Action<object> callback, string responseType)
        {
            HttpHelperItem item = GetOrCreateItem();
            // Passes a null form so the item issues a GET.
            item.Request(SeverManager.CreateGetData(url, formData), null, callback, responseType);
        }

        private static HttpHelperItem GetOrCreateItem()
        {
            // Returns the first finished item; a destroyed Unity object compares equal to null and
            // is skipped.
            foreach (HttpHelperItem item in SeverManager.poolItemList)
            {
                if (item != null && item.isDone)
                    return item;
            }
            // A new item's isDone starts false, so it is not handed out again until its first
            // request finishes.
            GameObject obj = new GameObject();
            obj.name = "HttpHelperItem";
            HttpHelperItem itemComponent = obj.AddComponent<HttpHelperItem>();
            SeverManager.poolItemList.Add(itemComponent);
            return itemComponent;
        }

        protected static string CreateGetData(string url, Dictionary<string, object> formData)
        {
            StringBuilder sb = new StringBuilder();
            if (formData != null && formData.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in formData)
                {
                    sb.Append(kv.Key);
                    sb.Append("=");
                    sb.Append(kv.Value.ToString());
                    sb.Append("&");
                }
            }
            // An existing '?' means '&' is appended instead; with no parameters the URL still
            // gains that trailing character.
            if (url.IndexOf("?") == -1)
            {
                url += "?";
            }
            else
            {
                url += "&";
            }
            url += sb.ToString().TrimEnd('&');
            return url;
        }

        protected static WWWForm CreatePostData(Dictionary<string, object> formData, string fileName)
        {
            WWWForm form = new WWWForm();
            if (formData != null && formData.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in formData)
                {
                    // byte[] values become a file part named fileName; any other value is sent as
                    // its ToString text, so a null value throws.
                    if (kv.Value is byte[])
                    {
                        form.AddBinaryData(kv.Key, kv.Value as byte[], fileName);
                    }
                    else
                    {
                        form.AddField(kv.Key, kv.Value.ToString());
                    }
                }
            }
            return form;
        }
    }

    #region BaseClass
    public class MethodTypeInfo
    {
        public static readonly string GET = "get";
        public static readonly string POST = "post";
    }

    public class ResponseTypeInfo
    {
        /// <summary>
        /// HttpHelperItem compares responseType against these values to choose between bytes and
        /// text for the callback.
        /// </summary>
        public static readonly string TEXT = "text";
        public static readonly string BYTE = "byte";
    }
    #endregion
}
