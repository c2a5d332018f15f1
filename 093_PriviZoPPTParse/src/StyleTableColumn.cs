namespace PriviZo.PPTParse
{
    /// <summary>
    ///表格列样式
	///同PPT中的列
    /// </summary>
	public class StyleTableColumn
	{
		private StyleTableColumnProperties tableColumnProperties;
		/// <summary>
		/// 列属性
		/// </summary>
		/// <value>The table column properties.</value>
		public StyleTableColumnProperties TableColumnProperties {
			// Created lazily and never null. Properties are filled into this same instance.
			get {
				if(tableColumnProperties==null)
				{
					tableColumnProperties = new StyleTableColumnProperties();
				}
				return tableColumnProperties;
			}
		}
	}
}
