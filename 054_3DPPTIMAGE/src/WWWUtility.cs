using System;
using System.Collections;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// File loads through the legacy WWW class. Errors are logged and reported as false, empty or
    /// null rather than thrown.
    /// </summary>
    internal class WWWUtility
    {
        /// <summary>
        /// Blocks until the request finishes. Empty on error.
        /// </summary>
        public static string LoadTextSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) ;
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.text;
                }
                Log.LogErrorFormat("Load WWW file Error: {0}   {1}", www.error, filePath);
            }
            return string.Empty;
        }

        /// <summary>
        /// After the request completes, reports (true, texture) on success and (false, null) on
        /// error.
        /// </summary>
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
                Log.LogErrorFormat("Load WWW file Error: {0}   {1}", www.error, filePath);
                if (callback != null)
                    callback(false, null);
            }
        }

        /// <summary>
        /// Blocks until the request finishes. Null on error.
        /// </summary>
        public static Texture2D LoadTextureSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) ;
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.texture;
                }
                Log.LogErrorFormat("Load WWW file Error: {0}   {1}", www.error, filePath);
            }
            return null;
        }
    }
}
