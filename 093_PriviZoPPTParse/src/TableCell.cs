/*
 * One table cell: grid row and column index, actual and original sizes, background colour, style
 * name, merge spans and covered flag, plus its text and the shared graphic properties.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	/// <summary>
	/// Not derived from SlideItemData, so it keeps its own rect and rotation fields.
	/// </summary>
	public class TableCell : IGraphicInfo, ITexter
	{
		// 单元格区域坐标矩形
		public SlideRect rect;
		// 旋转角度
		public float rotation;
		// 单元格对应表格列索引
		public int tableColumnIndex;
		// 单元格对应表格行索引
		public int tableRowIndex;
		// 单元格实际宽度
		public float tableCellWidth;
		// 单元格实际高度
		public float tableCellHeight;
        // 单元格还原出来的宽度
        public float tableCellOriginWidth;
        // 单元格还原出来的高度
        public float tableCellOriginHeight;
        // 单元格背景色
        public string cellBackColor = "#00000000";
		// 单元格样式名
		public string styleCellName;
		// 是否沿纵向合并单元格，纵向合并单元格的数量
		public int numberRowsSpanned;
		// 是否沿横向合并单元格，横向合并单元格的个数
		public int numberColumnsSpanned;
		// 是否被合并
		public bool isCovered;

		// 文本信息
		private TextStandardInfo _textInfo = new TextStandardInfo();
		/// <summary>
		/// The backing field starts as a new TextStandardInfo, so a fresh cell never has a null
		/// TextInfo; the setter can still set null.
		/// </summary>
		public TextStandardInfo TextInfo
		{
			get { return _textInfo; }
			set { _textInfo = value; }
		}


		public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }
	}
}
