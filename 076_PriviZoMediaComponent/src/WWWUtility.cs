using System;
using System.Collections;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    class WWWUtility
    {
        public static IEnumerator LoadText(string filePath, Action<bool, string> callback)
        {
            Debug.LogError(filePath);

            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                callback(true, www.text);
            }
            else
            {
                LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                if (callback != null)
                    callback(false, string.Empty);
            }

        }

        public static string LoadTextSync(string filePath)
        {

            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) ;
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.text;
                }
                else
                {
                    LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                }
            }
            return string.Empty;
        }

        public static IEnumerator LoadTexture(string filePath, Action<bool, Texture2D> callback)
        {
            WWW www = new WWW(filePath);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                callback(true, www.texture);
            }
            else
            {
                LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                if (callback != null)
                    callback(false, null);
            }
        }

        public static Texture2D LoadTextureSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) ;
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.texture;
                }
                else
                {
                    LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the raw downloaded bytes, or null after logging the error.
        /// </summary>
        public static byte[] LoadBytesSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) ;
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.bytes;
                }
                else
                {
                    LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                }
            }
            return null;
        }

    }
}
