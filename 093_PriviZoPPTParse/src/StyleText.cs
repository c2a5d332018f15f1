namespace PriviZo.PPTParse
{
    /// <summary>
    /// 文本样式
    /// </summary>
	public class StyleText
	{
		private StyleTextProperties textProperties;
		/// <summary>
		/// 文本属性
		/// </summary>
		/// <value>The text properties.</value>
		public StyleTextProperties TextProperties {
			// Created lazily and never null. There is no setter.
			get {
				if(textProperties== null)
				{
					textProperties = new StyleTextProperties();
				}
				return textProperties;
			}
		}
	}
}
