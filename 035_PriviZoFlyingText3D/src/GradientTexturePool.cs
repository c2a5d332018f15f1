/*
 * Caches gradient textures by gradient content. Lookups scan every entry and compare with
 * Tools.EqualGradientColor, so finding an entry costs time in proportion to the cache size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class GradientTexturePool
    {
        /// <summary>
        /// The GradientColor shown here does not override Equals, so the dictionary itself tells
        /// keys apart only by reference. Content matching happens in the scans below.
        /// </summary>
        static Dictionary<GradientColor, Texture2D> _gradientTexturePool = new Dictionary<GradientColor, Texture2D>();

        public static void Add(GradientColor gradientColor, Texture2D texture)
        {
            if (gradientColor != null && texture != null)
            {
                // The first texture stored for an equal gradient is kept; later ones are ignored.
                // The key is a copy, so a later edit of the caller's gradient does not change
                // which lookups hit this entry.
                if (!HasGradientTexture(gradientColor))
                {
                    _gradientTexturePool[gradientColor.Clone() as GradientColor] = texture;
                }
            }
        }

        public static Texture2D Get(GradientColor gradientColor)
        {
            if (gradientColor == null)
            {
                return null;
            }
            foreach (KeyValuePair<GradientColor, Texture2D> item in _gradientTexturePool)
            {
                if (Tools.EqualGradientColor(item.Key, gradientColor))
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans values by reference, so this is also linear in the cache size.
        /// </summary>
        public static bool HasGradientTexture(Texture2D texture)
        {
            return _gradientTexturePool.ContainsValue(texture);
        }

        public static bool HasGradientTexture(GradientColor gradientColor)
        {
            if (gradientColor == null)
            {
                return false;
            }
            foreach (KeyValuePair<GradientColor, Texture2D> item in _gradientTexturePool)
            {
                if (Tools.EqualGradientColor(item.Key, gradientColor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the entries are dropped; the textures are not destroyed here.
        /// </summary>
        public static void Clear()
        {
            _gradientTexturePool.Clear();
        }

        ~GradientTexturePool()
        {
            _gradientTexturePool = null;
        }
    }
}
