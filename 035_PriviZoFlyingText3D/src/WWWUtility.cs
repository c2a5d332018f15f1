/*
 * Loads text files and textures through Unity's legacy WWW class from a path or URL. The coroutine
 * versions wait for the request and report through a callback with a success flag, passing an
 * empty string or a null texture on failure. The sync versions poll the request to completion on
 * the calling thread and return the result directly. Each failure is logged as a warning together
 * with the error and the path.
 */
using System;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class WWWUtility
    {
        public static System.Collections.IEnumerator LoadText(string filePath, Action<bool, string> callback)
        {
            Debug.LogError( filePath );
            var www = new WWW(filePath);
            // Yielding the WWW object suspends the coroutine until the request finishes.
            yield return www;
            if (String.IsNullOrEmpty(www.error))
            {
                callback.Invoke(true, www.text);
            }
            else
            {
                LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Warning);
                if (callback != null)
                {
                    // On failure the callback gets false and an empty string, so callers have to
                    // check the flag rather than the text.
                    callback(false, String.Empty);
                }
            }
        }

        public static string LoadTextSync(string filePath)
        {
            using (var www = new WWW(filePath))
            {
                // WWW is a CustomYieldInstruction, so MoveNext stays true while the request is
                // running. The empty loop busy-waits and blocks the calling thread until the
                // request is done.
                while (www.MoveNext())
                {
                }
                if (String.IsNullOrEmpty(www.error))
                {
                    // The text is read inside the using block, before the WWW object is disposed.
                    return www.text;
                }
                else
                {
                    LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Warning);
                }
            }

            // A failure returns String.Empty, which looks the same as a successfully loaded empty
            // file.
            return String.Empty;
        }

        public static System.Collections.IEnumerator LoadTexture(string filePath, Action<bool, Texture2D> callback)
        {
            var www = new WWW(filePath);
            yield return www;
            if (String.IsNullOrEmpty(www.error))
            {
                callback.Invoke(true, www.texture);
            }
            else
            {
                LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Warning);
                if (callback != null)
                {
                    callback(false, null);
                }
            }
        }

        public static Texture2D LoadTextureSync(string filePath)
        {
            using (var www = new WWW(filePath))
            {
                while (www.MoveNext())
                {
                }
                if (String.IsNullOrEmpty(www.error))
                {
                    return www.texture;
                }
                else
                {
                    LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Warning);
                }
            }

            // Returns null when the load fails.
            return null;
        }
    }
}
