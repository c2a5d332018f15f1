using System.Collections.Generic;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 文字云
    /// </summary>
    public class WordCloud
    {
        /// <summary>
        /// 文字元素列表
        /// </summary>
        public List<WordCloudText> items;
        /// <summary>
        /// 文字云类型
        /// </summary>
        public WordCloudType type;
        /// <summary>
        /// 颜色类型
        /// </summary>
        public WordCloudColorType colorType;
        /// <summary>
        /// 文字重复
        /// </summary>
        public bool repeat;
        /// <summary>
        /// 半径
        /// </summary>
        public float radius;
        /// <summary>
        /// 字体
        /// </summary>
        public string fontName;
    }
}
