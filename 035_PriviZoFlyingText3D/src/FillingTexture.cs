/*
 * Serializable settings for filling text with a texture: path, alpha, repeat, scale, offset and
 * alignment, plus a field-by-field Clone.
 */
using UnityEngine;
using System;

namespace PriviZo.FlyingText3D
{
    [Serializable]
    public class FillingTexture : ICloneable
    {
        public string path;
        public float alpha;
        public bool repeat;
        public Vector2 scale;
        public Vector2 offset;
        public Align align;

        /// <summary>
        /// Defaults: fully opaque, unit scale, no offset, no repeat, left aligned.
        /// </summary>
        public FillingTexture()
        {
            alpha = 1.0f;
            scale = Vector2.one;
            repeat = false;
            offset = Vector2.zero;
            align = Align.Left;
        }

        /// <summary>
        /// Vector2 and Align are value types, so the clone's values are independent; path is an
        /// immutable string.
        /// </summary>
        public object Clone()
        {
            FillingTexture clone = new FillingTexture();
            clone.path      = path;
            clone.alpha     = alpha;
            clone.repeat    = repeat;
            clone.scale     = scale;
            clone.offset    = offset;
            clone.align     = align;
            return clone;
        }
    }
}
