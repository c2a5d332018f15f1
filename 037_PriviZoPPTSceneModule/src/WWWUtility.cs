/*
 * Wraps Unity's WWW request to read text, textures or raw bytes from a path or URL. Each kind has
 * a coroutine form that reports through a callback, and the text and texture kinds also have a
 * blocking form that spins until the request completes. Errors are logged through LogHelper and
 * signalled by false, an empty string or null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PriviZo.PPTSceneModule
{
    internal class WWWUtility
    {
        #region 文本文件

        /// <summary>
        /// Must be driven as a coroutine, for example through StartCoroutine; yielding the request
        /// resumes once it finishes. The success branch calls callback directly, so callback must
        /// be non-null whenever the load succeeds.
        /// </summary>
        public static IEnumerator LoadText(string filePath, Action<bool, string> callback)
        {
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                callback(true, www.text);
            }
            else
            {
                LogHelper.Log("Load WWW file Error: " + www.error + "   " + filePath, LogHelper.LogType.Error);
                callback?.Invoke(false, string.Empty);
            }
        }

        /// <summary>
        /// MoveNext stays true while the request is not done, so this loop blocks the calling
        /// thread until completion. An empty return means failure and cannot be told apart from an
        /// empty file.
        /// </summary>
        public static string LoadTextSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext())
                { }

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

        #endregion

        #region 图片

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
                callback?.Invoke(false, null);
            }
        }

        /// <summary>
        /// Blocks the same way as LoadTextSync and returns null on error.
        /// </summary>
        public static Texture2D LoadTextureSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext())
                { }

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
        #endregion

        /// <summary>
        /// Blocks until done; on error it returns null rather than an empty array.
        /// </summary>
        public static byte[] LoadBytesSync(string filePath)
        {
            using (WWW www = new WWW(filePath))
            {
                while (www.MoveNext()) { }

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
