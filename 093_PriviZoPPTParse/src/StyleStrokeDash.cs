namespace PriviZo.PPTParse
{
    /// <summary>
    /// stroke虚线样式
	/// 在stroke-dash元素使用这个值
	/// 在dash序列中每个dash替换为dots1或dots2
	/// 之间以draw:distance的间距隔开
	/// 结果如下：
	/// 1）dots1,distance
	/// 2)dots1，distance，dots2，distance（当有两点需要重复）
	/// 3)dots1，distance，dots2，distance，dots1，distance（当有三点需要重复）
	///也就是这个顺序
    /// </summary>
	public class StyleStrokeDash
	{

        /// <summary>
        /// 虚线名称
        /// </summary>
        /// <value>The name of the draw.</value>
        public string drawName
        {
            // The name that draw:stroke-dash refers to.
            get;
            set;
        }

        /// <summary>
        /// 虚线显示的名称
        /// </summary>
        /// <value>The name of the draw display.</value>
        public string drawDisplayName
        {
            // A display name only.
            get;
            set;
        }

        /// <summary>
        /// 虚线样式
        /// </summary>
        /// <value>The draw style.</value>
        public string drawStyle
        {
            // Raw style keyword.
            get;
            set;
        }

        /// <summary>
        /// 虚线里的短线
        /// </summary>
        /// <value>The draw dots1.</value>
        public string drawDots1
        {
            // Raw count text. It is not converted to an int.
            get;
            set;
        }

        /// <summary>
        /// 短线的长度
        /// </summary>
        /// <value>The length of the draw dots1.</value>
        public string drawDots1Length
        {
            // Raw length text. It may be a length or a percentage.
            get;
            set;
        }

        /// <summary>
        /// 虚线里的长线
        /// </summary>
        /// <value>The draw dots2.</value>
        public string drawDots2
        {
            // Raw count text.
            get;
            set;
        }

        /// <summary>
        /// 长线的长度
        /// </summary>
        /// <value>The length of the draw dots2.</value>
        public string drawDots2Length
        {
            // Raw length text.
            get;
            set;
        }

        /// <summary>
        /// 每两个之间的间隔
        /// </summary>
        /// <value>The draw distance.</value>
        public string drawDistance
        {
            // Raw gap text, the gap placed after each dot or dash.
            get;
            set;
        }

        /// <summary>
        /// 创建这个虚线样式
        /// </summary>
        /// <returns>The style stroke dash.</returns>
        /// <param name="strokeDashNode">Stroke dash node.</param>
        public static StyleStrokeDash CreateStyleStrokeDash(NodeElement strokeDashNode)
        {
            // Fields whose attribute is missing stay null. No default pattern is filled in.
            StyleStrokeDash result = new StyleStrokeDash();

            // Walks every attribute until an invalid one ends the chain. A node with no attributes
            // gives an object whose fields are all null.
            for (NodeAttribute attribute = strokeDashNode.FirstAttribute(); attribute.IsValid(); attribute = attribute.NextAttribute())
            {
                // Attribute names are matched exactly and are case sensitive. Any name not listed
                // below is ignored.
                switch (attribute.GetName())
                {
                    case "draw:name":
                        // If an attribute appears twice, the last value read wins. The same
                        // applies to every case.
                        result.drawName = attribute.GetValue();
                        break;
                    case "draw:display-name":
                        result.drawDisplayName = attribute.GetValue();
                        break;
                    case "draw:style":
                        result.drawStyle = attribute.GetValue();
                        break;
                    case "draw:dots1":
                        result.drawDots1 = attribute.GetValue();
                        break;
                    case "draw:dots1-length":
                        result.drawDots1Length = attribute.GetValue();
                        break;
                    case "draw:dots2":
                        result.drawDots2 = attribute.GetValue();
                        break;
                    case "draw:dots2-length":
                        result.drawDots2Length = attribute.GetValue();
                        break;
                    case "draw:distance":
                        result.drawDistance = attribute.GetValue();
                        break;
                }
            }

            return result;
        }

	}
}
