/*
 * Loads text files and textures through Unity's WWW, either as coroutines that report success and
 * the result to a callback or as blocking calls that spin the request until it finishes. Failures
 * are logged and give an empty string or a null texture. Synchronous text reads under the
 * persistent data path bypass WWW and use System.IO.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace SylaTec
{
    public class WWWUtility
    {
        public static IEnumerator LoadText(string filePath, Action<bool, string> callback)
        {
            // Every requested path is logged at error level, even on success.
            Debug.LogError(filePath);
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // The success branch calls the callback directly, so it must not be null; only the
                // failure branch tolerates null.
                callback(true, www.text);
            }
            else
            {
                LogHelper.Log("WWW load Text file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                callback?.Invoke(false, string.Empty);
            }
        }


        public static string LoadTextSync(string filePath)
        {
            // A path containing the persistent data path is read from disk; a missing file or a
            // read exception falls through to the empty result.
            if (filePath.Contains(Application.persistentDataPath))
            {
                try
                {
                    if (File.Exists(filePath))
                    {
                        return File.ReadAllText(filePath);
                    }
                }
                catch (Exception ex_test)
                {
                    LogHelper.LogError(ex_test);
                }
            }
            else
            {
                using (WWW www = new WWW(filePath))
                {
                    // Busy-waits on the calling thread until the request completes.
                    while (www.MoveNext())
                    {
                    }
                    if (string.IsNullOrEmpty(www.error))
                    {
                        return www.text;
                    }
                    LogHelper.Log("WWW load Text file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                }
            }

            // An empty result can mean either a failure or an empty file.
            return string.Empty;
        }

        public static IEnumerator LoadTexture(string filePath, Action<bool, Texture2D> callback)
        {
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // The 8x8 size is only a starting point, since LoadImage replaces it with the
                // image's own size; the texture is then compressed and uploaded with Apply.
                Texture2D tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                tex.LoadImage(www.bytes);
                tex.Compress(true);
                tex.Apply();
                callback(true, tex);
            }
            else
            {
                LogHelper.Log("WWW load Texture2D file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                callback?.Invoke(false, (Texture2D)null);
            }
        }

        public static Texture2D LoadTextureSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext())
                {
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    Texture2D tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                    tex.LoadImage(www.bytes);
                    tex.Compress(true);
                    tex.Apply();
                    return tex;
                }
                LogHelper.Log("WWW load Texture2D file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
            }
            return null;
        }
    }
}
