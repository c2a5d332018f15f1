/*
 * Turns one table XML node into a LOSlideTableData. Row and column styles are first collected into
 * two instance dictionaries keyed by 1-based index, which must be filled before any cell is sized
 * from them. Each row and cell is then turned into a TableCell carrying its size, spans, text and
 * background color. A table-wide fill color from the nd:atblPr attribute and fixed row-banding
 * colors serve as fallbacks for the background. An embedded image file is read from the binary
 * resource directory and kept as base64.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// LOSlideTableParse
    /// </summary>
    internal class LOSlideItemTableParser : LOSlideItemParser
    {
        /// <summary>
        /// 文本解析器
        /// </summary>
        private LOSlideItemTextParser _itemTextParser;

        /// <summary>
        /// 表格列
        /// </summary>
        private Dictionary<int, StyleTableColumn> _tableColumnDic = new Dictionary<int, StyleTableColumn>();

        /// <summary>
        /// 表格行
        /// </summary>
        private Dictionary<int, StyleTableRow> _tableRowDic = new Dictionary<int, StyleTableRow>();

        /// <summary>
        /// 构造
        /// </summary>
        public LOSlideItemTableParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
            // The text parser fills each cell's TextInfo, using the table's graphic style when
            // there is one.
            this._itemTextParser = new LOSlideItemTextParser(this._style, this._fileData, this._pageIndex, this._loTempResDir, loBinResDir, this._parseResSaveDir, this._loVersion);
        }

        /// <summary>
        /// 解析幻灯片表格数据
        /// </summary>
        public void ParseSlideTableData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Any exception in the table parse, a rejected image path included, is logged with the
            // page index and ends parsing; cells added before it stay in tableCellList.
            try
            {
                if (itemSlide is LOSlideTableData)
                {
                    // When the table's first child carries nd:e3d, only its base64-decoded text is
                    // kept and no cells are parsed.
                    if (itemNode.FirstNode().IsValid() && itemNode.FirstNode().HasAttribute("nd:e3d"))
                    {
                        itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.FirstNode().AttributeString("nd:e3d"));;
                        return;
                    }

                    LOSlideTableData slideTableData = itemSlide as LOSlideTableData;

                    //图片样式
                    StyleGraphic styleGraphic = null;
                    if (!string.IsNullOrEmpty(itemSlide.styleName))
                    {
                        // The style stays null when the item has no style name, and cells then
                        // skip ParseTextSlideProperties.
                        styleGraphic = StylePropertiesReadUtility.StyleDeepCopy(this._style.GetStyle(OfficeStyleType.GraphicStyle, itemSlide.styleName) as StyleGraphic);
                    }

                    int rowCount;
                    int columnCount;
                    // The row and column maps are instance state reused across tables, so they are
                    // cleared first. ReadTableItemStyle must fill them before ParseTableCellData
                    // looks up widths and heights.
                    this._tableColumnDic.Clear();
                    this._tableRowDic.Clear();
                    this.ReadTableItemStyle(itemNode.FirstNode(), this._tableColumnDic, this._tableRowDic, out rowCount, out columnCount);
                    slideTableData.columnCount = columnCount;
                    slideTableData.rowCount = rowCount;

                    // The table-wide fill color is the fallback for cells whose own style fill is
                    // "none".
                    string cellTableFillColor = this.ParseNdAtblPrAttriValue(itemNode.FirstNode());

                    int count = -1;
                    for (NodeElement tableRowNode = itemNode.FirstNode().FirstNode(); tableRowNode.IsValid(); tableRowNode = tableRowNode.NextSibling())
                    {
                        count++;
                        if (tableRowNode.GetName() == "table:table-row")
                        {
                            // count is the child's 0-based position among all table children, so
                            // subtracting columnCount gives a 1-based row number when the column
                            // nodes come first. For example, with 3 columns the first row is child
                            // 3 and gets row 3 + 1 - 3 = 1.
                            int row = count + 1 - columnCount;
                            int column = 0;
                            int columncount = -1;

                            for (NodeElement tableCellNode = tableRowNode.FirstNode(); tableCellNode.IsValid(); tableCellNode = tableCellNode.NextSibling())
                            {
                                columncount++;
                                // Covered cells are counted too, so column is the cell's 1-based
                                // position in its row, matching the keys in _tableColumnDic.
                                column = columncount + 1;
                                TableCell tableCell = this.ParseTableCellData(row, column, tableCellNode, tableRowNode);

                                if (styleGraphic != null)
                                {
                                    this._itemTextParser.ParseTextSlideProperties(tableCell.TextInfo, styleGraphic);
                                }

                                StringBuilder sb = new StringBuilder();
                                this._itemTextParser.ParseSlideTextContent(tableCellNode, tableCell.TextInfo, sb);
                                tableCell.TextInfo.textContent = sb.ToString();
                                // The color step reads styleCellName, which ParseTableCellData
                                // sets, so it must run after it.
                                this.ParseTableCellColor(row, column, tableCell, cellTableFillColor);

                                slideTableData.tableCellList.Add(tableCell);
                            }
                        }
                    }

                    //图片
                    NodeElement drawImageNode = itemNode.FirstNode("draw:image");
                    if (drawImageNode.IsValid())
                    {
                        NodeElement officeBinaryDataNode = drawImageNode.FirstNode("office:binary-data");
                        if (officeBinaryDataNode.IsValid())
                        {
                            // The text of the binary-data node, with newlines removed, names a
                            // file under the binary resource directory. That file's bytes are read
                            // and stored again as base64.
                            string data = Convert.ToBase64String(File.ReadAllBytes(this.ResolveBinResPath(officeBinaryDataNode.GetValue().Replace("\n", null))));
                            slideTableData.BinaryData = data;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemTableParser Func:ParseSlideTableData PageIndex:{0} Info:{1}", this._pageIndex, ex.ToString());
            }
        }

        /// <summary>
        /// 获取二进制资源目录下的文件路径
        /// </summary>
        private string ResolveBinResPath(string relativePath)
        {
            // The base directory is the full path of the bin directory, or the current directory
            // plus a separator when none is set. The candidate path is built by plain
            // concatenation, normalised by GetFullPath, and must start with the base, ignoring
            // case. Otherwise InvalidDataException is thrown; ParseSlideTableData catches and logs
            // it, and BinaryData stays unset.
            string baseDir = string.IsNullOrEmpty(this._loBinResDir)
                ? Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar
                : Path.GetFullPath(this._loBinResDir);
            string fullPath = Path.GetFullPath(this._loBinResDir + relativePath);
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Binary data path is outside the resource directory: " + relativePath);
            }
            return fullPath;
        }

        /// <summary>
        /// Walks the table's children once, counting table:table-column and table:table-row nodes
        /// and storing each style found under its 1-based count. A column's style name comes from
        /// the value of its first attribute. A missing style adds no entry, so that column or row
        /// later measures 0.
        /// </summary>
        private void ReadTableItemStyle(NodeElement xmlTableNode, Dictionary<int, StyleTableColumn> tableColumnDicts, Dictionary<int, StyleTableRow> tableRowDicts, out int rowCount, out int columnCount)
        {
            columnCount = 0;
            rowCount = 0;
            for (NodeElement tableColumn = xmlTableNode.FirstNode(); tableColumn.IsValid(); tableColumn = tableColumn.NextSibling())
            {
                string name = tableColumn.GetName();
                switch (name)
                {
                    case "table:table-column":
                        {
                            columnCount++;
                            StyleTableColumn columnStyle = this._style.GetStyle(OfficeStyleType.TableColumnStyle, tableColumn.FirstAttribute().GetValue()) as StyleTableColumn;
                            if (columnStyle != null)
                            {
                                tableColumnDicts.Add(columnCount, columnStyle);
                            }
                            break;
                        }
                    case "table:table-row":
                    {
                        rowCount++;
                        StyleTableRow rowStyle = this._style.GetStyle(OfficeStyleType.TableRowStyle, tableColumn.AttributeString("table:style-name")) as StyleTableRow;
                        if (rowStyle != null)
                        {
                            tableRowDicts.Add(rowCount, rowStyle);
                        }
                        break;
                    }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 解析单元格数据
        /// </summary>
        private TableCell ParseTableCellData(int rowIndex, int columnIndex, NodeElement tableCellNode, NodeElement tableRowNode)
        {
            TableCell tableCell = new TableCell();
            tableCell.tableRowIndex = rowIndex;
            tableCell.tableColumnIndex = columnIndex;
            // A table:table-cell gets current and origin sizes plus its spans and style name. A
            // table:covered-table-cell is marked covered and gets only origin sizes. Any other
            // node name returns a cell holding just its indices.
            switch (tableCellNode.GetName())
            {
                case "table:table-cell":
                    {
                        tableCell.isCovered = false;
                        tableCell.tableCellWidth = UnitConverter.CentimeterToPixel(this.ColumnWidthCm(columnIndex));
                        tableCell.tableCellHeight = UnitConverter.CentimeterToPixel(this.RowHeightCm(rowIndex));
                        tableCell.tableCellOriginWidth = UnitConverter.CentimeterToPixel(this.ColumnWidthCm(columnIndex));
                        tableCell.tableCellOriginHeight = UnitConverter.CentimeterToPixel(this.RowHeightCm(rowIndex));

                        bool isStyleNameNode = false;
                        for (NodeAttribute attr = tableCellNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
                        {
                            switch (attr.GetName())
                            {
                                case "table:style-name":
                                    isStyleNameNode = true;
                                    tableCell.styleCellName = attr.GetValue();
                                    break;
                                case "table:number-columns-spanned":
                                    // int.Parse throws on a malformed span value, which aborts the
                                    // whole table through the caller's catch.
                                    tableCell.numberColumnsSpanned = int.Parse(attr.GetValue());
                                    break;
                                case "table:number-rows-spanned":
                                    tableCell.numberRowsSpanned = int.Parse(attr.GetValue());
                                    break;
                                default:
                                    break;
                            }
                        }
                        // A cell without its own table:style-name takes the row's default cell
                        // style.
                        if (!isStyleNameNode)
                        {
                            tableCell.styleCellName = tableRowNode.AttributeString("table:default-cell-style-name");
                        }
                        break;
                    }
                case "table:covered-table-cell":
                    {
                        tableCell.isCovered = true;
                        tableCell.tableCellOriginWidth = UnitConverter.CentimeterToPixel(this.ColumnWidthCm(columnIndex));
                        tableCell.tableCellOriginHeight = UnitConverter.CentimeterToPixel(this.RowHeightCm(rowIndex));
                        break;
                    }
                default:
                    break;
            }
            return tableCell;
        }

        /// <summary>
        /// Column widths are stored like "2.5cm" and parsed with the invariant culture, so 2.5 is
        /// returned. An index with no style returns 0.
        /// </summary>
        private float ColumnWidthCm(int columnIndex)
        {
            StyleTableColumn columnStyle;
            if (!this._tableColumnDic.TryGetValue(columnIndex, out columnStyle))
            {
                return 0f;
            }
            return float.Parse(columnStyle.TableColumnProperties.StyleColumnWidth.Replace("cm", ""), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Row heights follow the same "cm" parsing and return 0 for a row with no style.
        /// </summary>
        private float RowHeightCm(int rowIndex)
        {
            StyleTableRow rowStyle;
            if (!this._tableRowDic.TryGetValue(rowIndex, out rowStyle))
            {
                return 0f;
            }
            return float.Parse(rowStyle.TableRowProperties.RowHeight.Replace("cm", ""), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 解析表格nd:atblPr属性值
        /// </summary>
        private string ParseNdAtblPrAttriValue(NodeElement tableNode)
        {
            string fillColor = string.Empty;

            // nd:atblPr holds base64 UTF-8 XML. The color is the val of
            // a:tblPr/a:solidFill/a:srgbClr under its root, e.g. val "FF0000" returns "#FF0000".
            // When that node is absent the result is an empty string.
            string atblPrAttriValue = Encoding.UTF8.GetString(Convert.FromBase64String(tableNode.AttributeString("nd:atblPr")));
            RapidXmlParser parser = new RapidXmlParser();
            parser.Load(atblPrAttriValue);
            NodeElement tblPrNode = parser.FirstNode().FirstNode("a:tblPr");
            NodeElement fillColorNode = tblPrNode.FirstNode("a:solidFill").FirstNode("a:srgbClr");       //有fillColor时
            if (fillColorNode.IsValid())
            {
                fillColor = "#" + fillColorNode.AttributeString("val");
            }
            parser.Dispose();

            return fillColor;
        }

        /// <summary>
        /// 解析表格单元格颜色
        /// </summary>
        private void ParseTableCellColor(int rowIndex, int columnIndex, TableCell tableCell, string tableFillColor)
        {
            if (tableCell == null)
            {
                return;
            }

            // A cell style with a non-null, non-bitmap fill decides the color. A missing style, a
            // null fill or a bitmap fill falls through to row banding.
            StyleTableCell styleCell = this._style.GetStyle(OfficeStyleType.TableCellStyle, tableCell.styleCellName) as StyleTableCell;
            if (styleCell != null && styleCell.LoextGraphicProperties.DrawFill != null && styleCell.LoextGraphicProperties.DrawFill != "bitmap")
            {
                switch (styleCell.LoextGraphicProperties.DrawFill)
                {
                    case "none":
                        {
                            // A "none" fill takes the table fill color, or the fully transparent
                            // "#00000000" when there is none. Unrecognised fill names leave
                            // cellBackColor as it was.
                            if (!string.IsNullOrEmpty(tableFillColor))
                            {
                                tableCell.cellBackColor = tableFillColor;
                            }
                            else
                            {
                                tableCell.cellBackColor = "#00000000";
                            }
                            break;
                        }
                    case "solid":
                        tableCell.cellBackColor = styleCell.LoextGraphicProperties.DrawFillColor;
                        break;
                    case "gradient":
                        tableCell.cellBackColor = this._style.GetGradientProperty(styleCell.LoextGraphicProperties.DrawFillGradientName).drawStartColor;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Banding gives row 1 one color, even rows a second and the other odd rows a
                // third, e.g. row 3 gets "#E9EDF4FF".
                if (rowIndex == 1)
                {
                    tableCell.cellBackColor = "#4F81BDFF";
                }
                else if (rowIndex % 2 == 0)
                {
                    tableCell.cellBackColor = "#D0D8E8FF";
                }
                else
                {
                    tableCell.cellBackColor = "#E9EDF4FF";
                }
            }
        }
    }
}
