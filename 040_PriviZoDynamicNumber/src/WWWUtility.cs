/*
 * Loads text, textures and audio clips from a path or URL with Unity's WWW class. The coroutine
 * versions report a success flag and the result through a callback. The synchronous versions block
 * until the download completes and return the result. Failures are logged, and the result is then
 * an empty string or null.
 */
using System.Collections;
using System;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    class WWWUtility
    {
        /// <summary>
        /// Must be run as a coroutine. On success it calls the callback with true and the text; on
        /// failure, with false and an empty string.
        /// </summary>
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
                Debug.LogError("WWW load Text file Error: " + www.error + "   " + filePath);
                if (callback != null)
                {
                    callback(false, string.Empty);
                }
            }
        }

        public static string LoadTextSync(string filePath)
        {
            // The using block disposes the WWW once the result has been read; the text is taken
            // before disposal.
            using (WWW www = new WWW(filePath))
            {
                // MoveNext returns true while the download is still running, so this empty loop
                // blocks the calling thread until it finishes.
                while (www.MoveNext()) { }
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.text;
                }
                else
                {
                    Debug.LogError("WWW load Text file Error: " + www.error + "   " + filePath);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same pattern as LoadText, but it passes the texture, or false with null when the
        /// download fails.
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
                Debug.LogError("WWW load Texture2D file Error: " + www.error + "   " + filePath);
                if (callback != null)
                {
                    callback(false, null);
                }
            }
        }

        /// <summary>
        /// Blocks like LoadTextSync and returns null when an error is reported.
        /// </summary>
        public static Texture2D LoadTextureSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) { }
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.texture;
                }
                else
                {
                    Debug.LogError("WWW load Texture2D file Error: " + www.error + "   " + filePath);
                }
            }
            return null;
        }

        public static AudioClip LoadAudioSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) { }
                if (string.IsNullOrEmpty(www.error))
                {
                    return www.GetAudioClip();
                }
                else
                {
                    Debug.LogError("WWW load Audio file Error: " + www.error + "   " + filePath);
                }
            }
            return null;
        }

    }
}
