/*
 * Describes a line-end marker: its identifying name, its display name, and its outline as an SVG
 * path inside a view box, all kept as raw strings.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 描述标记的属性
    /// </summary>
	public class StyleMarkerProperties
	{
        /// <summary>
        /// 设置名字
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:name")]
        public string DrawName
        {
            get;
            set;
        }

        /// <summary>
        /// 是线段端点的图形，显示的名字
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "draw:display-name")]
        public string DrawDisplayName
        {
            get;
            set;
        }

        /// <summary>
        ///包含显示区域的尺寸
         /// 显示区域尺寸不用与实际标志符的大小相一致
         /// 决定标记的区域大小，该区域为1:1映射
         /// </summary>
		[XmlAttributeNode(XmlAttributeName = "svg:viewBox")]
        public string Viewbox
        {
            // Four numbers, "minX minY width height" as in SVG; coordinates in SvgPath use this
            // same space.
            get;
            set;
        }

        /// <summary>
        /// svg:path属性是一个形状的路径轮廓描述标记
        /// 对于线段开端、结尾的标志，该轮廓将被封闭
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "svg:d")]
        public string SvgPath
        {
            get;
            set;
        }
	}
}
