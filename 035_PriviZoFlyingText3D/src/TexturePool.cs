/*
 * Keeps a lookup from path to texture and a list of registered text objects. RefreshTexturePool
 * replaces the lookup with the union of the texturePool of every registered object. After a
 * refresh, textures added through AddTexture that no registered object holds are no longer found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace PriviZo.FlyingText3D
{
    internal class TexturePool
    {
        static Dictionary<string, Texture2D> _dicTexutrePool    = new Dictionary<string, Texture2D>();
        static List<TextObjectInfo>          _poolTextInfo      = new List<TextObjectInfo>();

        #region Public Function
        /// <summary>
        /// Null and objects already registered are ignored.
        /// </summary>
        public static void AddTextInfo(TextObjectInfo textInfo)
        {
            if (textInfo != null && !_poolTextInfo.Contains(textInfo))
            {
                _poolTextInfo.Add(textInfo);
            }
        }

        public static void RemoveTextInfo(TextObjectInfo textInfo)
        {
            if (_poolTextInfo.Contains(textInfo))
            {
                _poolTextInfo.Remove(textInfo);
            }
        }

        /// <summary>
        /// The buffer is filled from scratch and then swapped in. When objects share a path, the
        /// later object in the list wins. Null entries are skipped.
        /// </summary>
        public static void RefreshTexturePool()
        {
            Dictionary<string, Texture2D> buffer = new Dictionary<string, Texture2D>();
            TextObjectInfo textInfo;
            for (int i = 0; i < _poolTextInfo.Count; ++i)
            {
                textInfo = _poolTextInfo[i];
                if (textInfo != null)
                {
                    foreach (KeyValuePair<string, Texture2D> pair in textInfo.texturePool)
                    {
                        buffer[pair.Key] = pair.Value;
                    }
                }
            }
            _dicTexutrePool = buffer;
        }

        /// <summary>
        /// Overwrites any texture already stored under the same path.
        /// </summary>
        public static void AddTexture(string path, Texture2D texture)
        {
            _dicTexutrePool[path] = texture;
        }

        public static bool GetTexture(string path, out Texture2D texture)
        {
            // A null path is answered before TryGetValue, which throws on a null key.
            if (path == null)
            {
                texture = null;
                return false;
            }
            return _dicTexutrePool.TryGetValue(path, out texture);
        }
        #endregion
    }

}
