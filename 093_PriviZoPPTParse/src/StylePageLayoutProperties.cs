/*
 * Holds a page layout's size, margins and orientation as raw strings; lengths keep their unit
 * suffix, so they must be parsed before any arithmetic.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 页布局属性
	/// 描述了页边距的宽度
    /// </summary>
	public class StylePageLayoutProperties
	{
        /// <summary>
        /// 设置上边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-top")]
        public string FoMarginTop
        {
            // Margins are independent per side; the usable width is FoPageWidth minus the left and
            // right margins, for example 25.4cm − 2cm − 2cm = 21.4cm.
            get;
            set;
        }

        /// <summary>
        /// 设置下边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-bottom")]
        public string FoMarginBottom
        {
            get;
            set;
        }

        /// <summary>
        /// 设置左边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-left")]
        public string FoMarginLeft
        {
            get;
            set;
        }

        /// <summary>
        /// 设置右边距
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:margin-right")]
        public string FoMarginRight
        {
            get;
            set;
        }

        /// <summary>
        /// 设置页面宽度，默认单位cm
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:page-width")]
        public string FoPageWidth
        {
            get;
            set;
        }

        /// <summary>
        /// 设置页面高度，默认单位cm
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "fo:page-height")]
        public string FoPageHeight
        {
            get;
            set;
        }


        /// <summary>
        /// 设置页面方向，landscape横向，portrait纵向
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:print-orientation")]
        public string StyleOrientation
        {
            // Named StyleOrientation but tagged style:print-orientation; it is only a label and
            // does not swap FoPageWidth and FoPageHeight here.
            get;
            set;
        }
	}
}
