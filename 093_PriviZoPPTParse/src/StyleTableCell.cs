namespace PriviZo.PPTParse
{
    /// <summary>
    /// 定义表格单元格样式特征
	/// Style:family= "table-cell" defines the style of a table cell
	/// 当前属性可以继承自父元素
    /// </summary>
	public class StyleTableCell
	{
		private StyleGraphicProperties loextGraphicProperties;
		/// <summary>
		/// 该属性只应用在一个PPT中方便后续查看。不符合ODF规范
		/// </summary>
		/// <value>The loext graphic properties.</value>
		public StyleGraphicProperties LoextGraphicProperties {
			// Created on first read and never replaced, so this property never returns null and
			// callers can fill it in place.
			get {
				if(loextGraphicProperties==null)
				{
					loextGraphicProperties = new StyleGraphicProperties();
				}
				return loextGraphicProperties;
			}
		}


		private StyleParagraphProperties paragraphProperties;
		/// <summary>
		/// 段落属性
		/// </summary>
		/// <value>The paragraph properties.</value>
		public StyleParagraphProperties ParagraphProperties {
			// Created lazily and never null. There is no setter, so the reference stays the same.
			get {
				if(paragraphProperties==null)
				{
					paragraphProperties = new StyleParagraphProperties();
				}
				return paragraphProperties;
			}
		}
	}
}
