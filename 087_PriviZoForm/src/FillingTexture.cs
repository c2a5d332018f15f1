/*
 * Holds the settings for an image background: the image path, a repeat flag, a scale and an
 * offset. Clone produces an independent copy, and Equal compares all four by value.
 */
using System;
using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>
    /// 带有填充图片的相关配置
    /// </summary>
    [System.Serializable]
    public class FillingTexture : ICloneable
    {
        public string path;
        public bool repeat;
        /// <summary>
        /// 填充图片的Scale
        /// </summary>
        public Vector2 scale;
        /// <summary>
        /// 填充图片的Offset
        /// </summary>
        public Vector2 offset;

        /// <summary>
        /// path stays null until it is assigned. A scale of one and an offset of zero leave the
        /// image unscaled and unshifted.
        /// </summary>
        public FillingTexture()
        {
            this.scale = Vector2.one;
            this.repeat = false;
            this.offset = Vector2.zero;
        }

        public object Clone()
        {
            var fillingTexture = new FillingTexture();
            fillingTexture.path = this.path;
            fillingTexture.repeat = this.repeat;
            fillingTexture.scale = this.scale;
            fillingTexture.offset = this.offset;
            return fillingTexture;
        }

        public bool Equal(FillingTexture other)
        {
            // A null other gives false. Unity's Vector2 == treats vectors whose difference is
            // below a tiny epsilon as equal, and string == compares the path text.
            var equal = false;
            if (other != null)
            {
                equal = this.path == other.path
                        && this.repeat == other.repeat
                        && this.scale == other.scale
                        && this.offset == other.offset;
            }
            return equal;
        }
    }
}
