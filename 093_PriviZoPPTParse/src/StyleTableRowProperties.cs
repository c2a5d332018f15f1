/*
 * Holds a table row's height as the raw string of its style:row-height attribute, unit suffix
 * included.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 表格行样式定义了行的样式
    /// </summary>
	public class StyleTableRowProperties
	{
        /// <summary>
        /// 设置行的高度
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:row-height")]
        public string RowHeight
        {
            get;
            set;
        }

	}
}
