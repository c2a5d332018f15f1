/*
 * Caches textures in a static dictionary keyed by path string. AddTexture overwrites any texture
 * already stored under that path without destroying it, GetTexture reports whether the path is
 * present, and Clear drops every entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Form
{
    internal class TexturePool
    {
        private static Dictionary<string, Texture2D> _dicTexutrePool = new Dictionary<string, Texture2D>();

        public static void AddTexture(string path, Texture2D texture)
        {
            _dicTexutrePool[path] = texture;
        }

        public static bool GetTexture(string path, out Texture2D texture)
        {
            return _dicTexutrePool.TryGetValue(path, out texture);
        }

        public static void Clear()
        {
            _dicTexutrePool.Clear();
        }
    }
}
