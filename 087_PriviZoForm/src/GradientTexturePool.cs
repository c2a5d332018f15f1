using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>
    /// Static cache shared by all forms. Entries are matched by gradient content through
    /// GradientColor.Equal, not by reference, and by texture size, so every lookup scans the
    /// whole pool.
    /// </summary>
    internal class GradientTexturePool
    {
        private static Dictionary<GradientColor, Texture2D> _gradientTexturePool = new Dictionary<GradientColor, Texture2D>();

        public static void Add(GradientColor gradientColor, Texture2D texture)
        {
            if (gradientColor != null && texture != null)
            {
                // The first texture stored for a given gradient content and size is kept. Later
                // textures for an equal gradient of that size are dropped.
                if (Get(gradientColor, texture.width, texture.height) == null)
                {
                    _gradientTexturePool[gradientColor] = texture;
                }
            }
        }

        public static Texture2D Get(GradientColor gradientColor, int width, int height)
        {
            if (gradientColor == null)
            {
                return null;
            }
            foreach (var item in _gradientTexturePool)
            {
                if (item.Key.Equal(gradientColor) && item.Value.width == width && item.Value.height == height)
                {
                    return item.Value;
                }
            }
            return null;
        }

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
            foreach (var item in _gradientTexturePool)
            {
                if (item.Key.Equal(gradientColor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only forgets the entries. The textures themselves are not destroyed here.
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
