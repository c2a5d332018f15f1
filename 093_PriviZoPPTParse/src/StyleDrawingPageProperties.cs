/*
 * Describes a drawing page's background and whether header, footer and page number show, as raw
 * string attribute values; the fill properties work as a group in which DrawFill selects which of
 * color, image or gradient applies.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 绘图页样式，对页面的背景进行样式设置
    /// </summary>
	public class StyleDrawingPageProperties
	{
        /// <summary>
        /// 当设置该属性时，您可以指定一个页面的背景填充类型。
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:fill")]
        public string DrawFill
        {
            // Read this first: the other fill properties only mean something for the fill kind it
            // names, and a value of none makes all of them irrelevant.
            get;
            set;
        }


        /// <summary>
        /// 设置draw:fill="solid"属性时候，draw: fill-color属性指定填充颜色。
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-color")]
        public string DrawFillColor
        {
            get;
            set;
        }

        /// <summary>
        /// 设置填充图片的排列样式属性
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-image-name")]
        public string DrawFillImageName
        {
            // Holds the name of a fill image, not image data; StyleRepeat then says how that image
            // is laid out over the page.
            get;
            set;
        }

        /// <summary>
        /// 对于draw:fill属性设置为gradient时候，该属性指定填充时所有渐变效果
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:fill-gradient-name")]
        public string DrawFillGradientName
        {
            get;
            set;
        }

        /// <summary>
        /// 设置该属性制定背景图片的填充方式
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:repeat")]
        public string StyleRepeat
        {
            get;
            set;
        }

        /// <summary>
        /// 设置显示页眉
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "presentation:display-header")]
        public string DisplayHeader
        {
            // The three display flags are strings such as "true" or "false", not booleans, so a
            // missing attribute reads as null rather than false.
            get;
            set;
        }

        /// <summary>
        /// 设置显示页脚
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "presentation:display-footer")]
        public string DisplayFooter
        {
            get;
            set;
        }

        /// <summary>
        /// 设置显示页码
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "presentation:display-page-number")]
        public string DisplayPageNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 设置背景渲染
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "nd:bgPr")]
        public string NdBgPr
        {
            get;
            set;
        }

        /// <summary>
        /// 设置为false隐藏母版中的图形形状
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "presentation:background-objects-visible")]
        public string BackgroundObjectsVisible
        {
            // As text, null means the attribute was absent, which is distinct from an explicit
            // "false".
            get;
            set;
        }
	}
}
