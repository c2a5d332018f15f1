using System;
using UnityEngine;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 文字
    /// </summary>
    public class WordCloudText : ICloneable
    {
        /// <summary>
        /// 文字内容
        /// </summary>
        public string text;
        /// <summary>
        /// 文字大小
        /// </summary>
        public float size;
        /// <summary>
        /// 文字颜色
        /// </summary>
        public Color32 color;
        /// <summary>
        /// 索引
        /// </summary>
        internal int index;

        /// <summary>
        /// 构建
        /// </summary>
        public WordCloudText()
        {
            // Defaults are size 1 and opaque black, so a word with no style settings still shows
            // up.
            size = 1f;
            color = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// 复制
        /// </summary>
        public object Clone()
        {
            // This is a shallow copy. All fields are a string or value types, so nothing mutable
            // is shared, and the internal index is copied along with them.
            return MemberwiseClone();
        }
    }
}
