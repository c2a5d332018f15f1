/*
 * Holds two list-level layout values measured from the left of the text frame; only SpaceBefore is
 * numeric.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 自动编号缩进属性
    /// 所有属性都是指距离文本frame左侧的布局
    /// </summary>
	public class StyleListLevelProperties
	{
        /// <summary>
        /// 设置提段前的空格数量
        /// 默认为0
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "text:space-before")]
        public float SpaceBefore
        {
            // As a float this reads 0 until set, while TextMinLabelWidth is a string that reads
            // null until set.
            get;
            set;
        }

        /// <summary>
        /// 设置自动编号标记的最小宽度，默认为0
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "text:min-label-width")]
        public string TextMinLabelWidth
        {
            get;
            set;
        }
	}
}
