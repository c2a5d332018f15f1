namespace PriviZo.PPTParse
{
    /// <summary>
    /// 表格行样式
	///style:family="table-row"定义行属性
    /// </summary>
	public class StyleTableRow
	{
		private StyleTableRowProperties tableRowProperties;
		/// <summary>
		/// 表格行属性集合
		/// </summary>
		/// <value>The table row properties.</value>
		public StyleTableRowProperties TableRowProperties {
			// Created lazily and never null. There is no setter.
			get {
				if(tableRowProperties==null)
				{
					tableRowProperties = new StyleTableRowProperties();
				}
				return tableRowProperties;
			}
		}
	}
}
