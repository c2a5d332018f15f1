/*
 * Holds chart style attributes as raw strings, one auto-property per attribute, each tagged with
 * the chart: attribute name it corresponds to; flags such as stacked or percentage stay as text,
 * so callers compare strings rather than read booleans.
 */
namespace PriviZo.PPTParse
{
    /// <summary>
    /// 图表样式
	/// 在style:style元素的style:family属性
	/// 在style:style子元素中的style:chart-properties属性中
    /// 图表样式用来描述图表中的特定格式。	
    /// </summary>
	public class StyleChartProperties
	{
        /// <summary>
        /// Kept as text, so a boolean attribute reads back as the literal string from the document,
        /// or null if it was never assigned.
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "chart:stacked")]
        public string ChartStacked
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "chart:percentage")]
        public string ChartPercentage
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "chart:three-dimensional")]
        public string ChartThreeDimensional
        {
            get;
            set;
        }

        [XmlAttributeNode(XmlAttributeName = "chart:deep")]
        public string ChartDeep
        {
            get;
            set;
        }

        /// <summary>
        /// 设置符号的类型。
        /// </summary>
        /// <value>The type of the chart symbol.</value>
        [XmlAttributeNode(XmlAttributeName = "chart:symbol-type")]
        public string ChartSymbolType
        {
            get;
            set;
        }

        /// <summary>
        /// 如果设置了该属性，则图表旋转到垂直位置(例如，条形图)。
        /// </summary>
        [XmlAttributeNode(XmlAttributeName = "chart:vertical")]
        public string ChartVertical
        {
            get;
            set;
        }
	}
}
