/*
 * Holds a text style's character formatting as raw strings: font, color, size, spacing, italic and
 * weight, strike-through, underline, position, language and country, plus shadow, reflection,
 * glow, soft-edge and stroke attributes. Each is an auto-property tagged with its qualified
 * attribute name; values are not parsed, so units and percent signs stay in the text.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 文本属性
    /// </summary>
	public class StyleTextProperties
	{

        /// <summary>
        /// Names a font directly, whereas StyleFontName refers to a font declaration by name; both
        /// may appear.
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:font-family")]
        public string FoFontFamily
        {
            get;
            set;
        }

        /// <summary>
        /// XSL-FO values are normal and small-caps.
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:font-variant")]
        public string FoFontVariant
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本转换，收缩至大小写等
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-transform")]
        public string FoTextTransform
        {
            // Values are none, lowercase, uppercase and capitalize; the stored text itself is not
            // transformed here.
            get;
            set;
        }

        /// <summary>
        /// 设置色彩
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:color")]
        public string FoColor
        {
            get;
            set;
        }

        /// <summary>
        /// 设置背景色
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:background-color")]
        public string FoBackgroundColor
        {
            // ODF also allows "transparent" here, so not every value is a hex color.
            get;
            set;
        }

        /// <summary>
        /// 设置删除线样式
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-line-through-style")]
        public string StyleLineThroughStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 设置删除线类型，单线或双线
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-line-through-type")]
        public string StyleLineThroughType
        {
            // Combines with the line-through style: the style picks the pattern, this picks single
            // or double.
            get;
            set;
        }

        /// <summary>
        /// 设置上标和下标
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-position")]
        public string StyleTextPosition
        {
            // ODF gives a vertical offset and an optional size, for example "33% 58%" for
            // superscript or "-33% 58%" for subscript, or the keywords super and sub.
            get;
            set;
        }

        /// <summary>
        /// 设置文本字体名称
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:font-name")]
        public string StyleFontName
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "style:font-name-asian")]
        public string StyleFontNameAsian
        {
            // A separate font name for Asian script, so mixed text may use two fonts.
            get;
            set;
        }

        /// <summary>
        /// 设置字体大小
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:font-size")]
        public string FoFontSize
        {
            // May be absolute, like "18pt", or a percentage of the parent size.
            get;
            set;
        }

        /// <summary>
        /// 设置字符间距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:letter-spacing")]
        public string FoLetterSpacing
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本倾斜属性
        /// normal正常直立
        ///italic斜体
        /// oblique可以被认为含义的稍微倾斜的文本字体
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:font-style")]
        public string FoFontItalic
        {
            // Despite the name FoFontItalic, the value is the whole fo:font-style keyword, not a
            // boolean.
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:text-shadow")]
        public string FoTextShadow
        {
            get;
            set;
        }

        /// <summary>
        /// These three effect attributes are each kept as one opaque string; nothing here splits
        /// their parts.
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-reflection")]
        public string FoTextReflection
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:text-glow")]
        public string FoTextGlow
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:text-softedge")]
        public string FoTextSoftedge
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本下划线样式
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-underline-style")]
        public string StyleTextUnderlineStyle
        {
            // Style gives the pattern, such as solid or dash; type, width and color below refine
            // the same underline.
            get;
            set;
        }

        /// <summary>
        /// 设置文本下划线类型，单划线或者双划线
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-underline-type")]
        public string StyleTextUnderlineType
        {
            get;
            set;
        }

        /// <summary>
        /// 设置下画线的厚度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-underline-width")]
        public string StyleTextUnderlineWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 设置下画线的颜色，支持的值包括none,value,font-color
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:text-underline-color")]
        public string StyleTextUnderlineColor
        {
            get;
            set;
        }

        /// <summary>
        /// 设置字体粗
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:font-weight")]
        public string FoFontWeight
        {
            // May be normal, bold, or a number from 100 to 900.
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:language")]
        public string FoLanguage
        {
            // Pairs with FoCountry, as in "zh" with "CN".
            get;
            set;
        }

        /// <summary>
        /// 继承自fo:language
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-two-language")]
        public string TextTwoLanguage
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本所表示的国家（与fo:language配合使用）
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:country")]
        public string FoCountry
        {
            get;
            set;
        }

        /// <summary>
        /// 设置文本的透明度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:color-opacity")]
        public string FoColorOpacity
        {
            // Held as text, often a percentage, so convert it before combining it with FoColor.
            get;
            set;
        }

        /// <summary>
        /// 设置文本描边的颜色
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:text-stroke-color")]
        public string FoTextStrokeColor
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "fo:text-stroke-width")]
        public string FoTextStrokeWidth
        {
            // Pairs with FoTextStrokeColor, but neither one being set implies the other is.
            get;
            set;
        }
	}
}
