namespace PriviZo.PPTParse
{
    /// <summary>
    /// 段落属性
	/// 包含tab属性
    /// </summary>
	public class StyleTabStopProperties
	{
        /// <summary>
        /// 设置制表符与左边界的距离
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "style:position")]
        public string position
        {
            // Raw length text, measured from the left edge.
            get;
            set;
        }
	}
}
