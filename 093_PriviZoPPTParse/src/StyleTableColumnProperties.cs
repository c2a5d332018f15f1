/*
 * Holds a table column's width and whether the optimal width is used, both as raw strings tagged
 * with their style: attribute names.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 表格列属性
    /// </summary>
	public class StyleTableColumnProperties
	{
        [XmlAttributeNode(XmlAttributeName = "style:column-width")]
        public string StyleColumnWidth
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "style:use-optimal-column-width")]
        public string StyleUseOptimalColumnWidth
        {
            get;
            set;
        }
	}
}
