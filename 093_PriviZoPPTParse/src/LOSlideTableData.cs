/*
 * Table item: column and row counts, one flat list of cells, BinaryData and the shared graphic
 * properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	/// <summary>
	/// Cells sit in a flat list; each TableCell holds its own row and column indexes and span
	/// counts, which place it in the grid.
	/// </summary>
	public class LOSlideTableData : LOSlideItemData, IGraphicInfo, IBinaryInfo
	{
		// 列数
		public int columnCount;
		// 行数
		public int rowCount;

		// 表格子对象
		public List<TableCell> tableCellList = new List<TableCell>();


		public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }
        public string BinaryData { get; set; }
    }
}
