/*
 * Gathers a paragraph style's margins, line spacing, alignment, first-line indent and
 * line-breaking attributes as raw strings. The two line-height forms are separate properties, so
 * both may hold values at once if the document supplies both.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 段落属性集合
    /// </summary>
	public class StyleParagraphProperties
	{
        /// <summary>
        /// 设置段左边缩进量
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-left")]
        public string FoMarginLeft
        {
            // Left and right margins indent the whole paragraph, while FoTextIndent shifts only
            // the first line relative to them; a negative indent such as "-0.5cm" gives a hanging
            // first line.
            get;
            set;
        }

        /// <summary>
        /// 设置段右边缩进量
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-right")]
        public string FoMarginRight
        {
            get;
            set;
        }

        /// <summary>
        /// 设置段上面的边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-top")]
        public string FoMarginTop
        {
            get;
            set;
        }

        /// <summary>
        /// 设置段下面的边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-bottom")]
        public string FoMarginBottom
        {
            get;
            set;
        }

        /// <summary>
        /// 设置行高,属性FoLineHeight与FoLineHeightAtLeast只可以设置一个
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:line-height")]
        public string FoLineHeight
        {
            // ODF allows a length or a percentage such as "150%"; the string keeps whichever form
            // the document used.
            get;
            set;
        }

        /// <summary>
        /// 设置行高的至少值
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:line-height-at-least")]
        public string FoLineHeightAtLeast
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本对齐方式：start、end、left、right、center、justify。
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-align")]
        public string FoTextAlign
        {
            // start and end follow the writing direction, while left and right are fixed sides.
            get;
            set;
        }

        /// <summary>
        /// 设置段落首行的缩进量
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-indent")]
        public string FoTextIndent
        {
            get;
            set;
        }

        /// <summary>
        /// punctuation-wrap属性设置为true代表符号碰撞
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:punctuation-wrap")]
        public string StylePunctuationWrap
        {
            get;
            set;
        }

        /// <summary>
        /// 设置断行规则
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:line-break")]
        public string StyleLineBreak
        {
            get;
            set;
        }

        /// <summary>
        /// 定义了文本方向
        ///文本排列方式
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:writing-mode")]
        public string StyleWritingMode
        {
            // Values such as lr-tb or tb-rl; page means the direction is taken from the page.
            get;
            set;
        }
	}
}
