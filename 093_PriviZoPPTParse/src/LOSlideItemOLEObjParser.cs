/*
 * Fills an OLE-kind slide item from its frame node. ParseSlideOLEObjData first reads what every
 * kind shares: the decoded nd:e3d and the replacement picture as Base64. It then branches on the
 * item's runtime type. Charts are read from the embedded chart document through ParseChart,
 * formulas read nd:math, and other OLE objects get their file and thumbnail paths. Any exception
 * is logged with the page index and leaves the item with whatever was set before it.
 */
using System;
using System.IO;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Objects in a frame (draw:object, draw:object-ole): charts, formulas and other OLE objects.
    /// Each keeps the engine's nd:e3d and its replacement picture (draw:image) as BinaryData, from
    /// which it can be drawn; a chart is also read from its embedded chart document (kind, title,
    /// size, the rows of its table), an OLE object gets its file and thumbnail, a formula whether it
    /// skips the maths layout.
    /// </summary>
    internal class LOSlideItemOLEObjParser : LOSlideItemParser
    {
        public LOSlideItemOLEObjParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir, string loBinResDir, string parseResSaveDir, string loVersion)
            : base(style, fileData, pageIndex, loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
        }

        public void ParseSlideOLEObjData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            try
            {
                if (itemNode.HasAttribute("nd:e3d"))
                {
                    // Set only when the attribute is present, and stored already decoded.
                    itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:e3d"));
                }
                string imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
                // The picture is embedded only when the item implements IBinaryInfo and the file
                // exists; otherwise BinaryData is left untouched.
                if (itemSlide is IBinaryInfo && !string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                {
                    (itemSlide as IBinaryInfo).BinaryData = Convert.ToBase64String(File.ReadAllBytes(imagePath));
                }
                // In this else-if chain the first matching type wins, so a chart or formula item
                // never gets the OLE paths.
                if (itemSlide is LOSlideChartData)
                {
                    ParseChart(itemSlide as LOSlideChartData, itemNode.FirstNode("draw:object").FirstNode("office:document"));
                }
                else if (itemSlide is LOSlideFormulaData)
                {
                    // "skip" in any letter case gives true and any other value false; without the
                    // attribute mathSkip keeps its value.
                    if (itemNode.HasAttribute("nd:math"))
                    {
                        (itemSlide as LOSlideFormulaData).mathSkip = "skip".Equals(itemNode.AttributeString("nd:math"), StringComparison.OrdinalIgnoreCase);
                    }
                }
                else if (itemSlide is LOSlideOLEObjData)
                {
                    LOSlideOLEObjData oleData = itemSlide as LOSlideOLEObjData;
                    // The thumbnail path is set even when it is empty or the file is missing.
                    oleData.ThumbImagePath = imagePath;
                    NodeElement objectNode = itemNode.FirstNode("draw:object-ole");
                    // draw:object-ole is preferred, and draw:object is the fallback.
                    if (!objectNode.IsValid())
                    {
                        objectNode = itemNode.FirstNode("draw:object");
                    }
                    string href = objectNode.AttributeString("xlink:href");
                    if (!string.IsNullOrEmpty(href))
                    {
                        // "./Object 1" loses its leading dots and slashes and becomes _loBinResDir
                        // + "Object 1"; the two are joined with no separator, so _loBinResDir must
                        // end with one.
                        oleData.ResPath = Path.IsPathRooted(href) ? href : _loBinResDir + href.TrimStart('.', '/', '\\');
                    }
                    oleData.transparentColors = LOSlideItemParseUtils.ParseNdBlipFillProperties(itemNode);
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemOLEObjParser Func:ParseSlideOLEObjData PageIndex:{0} Info:{1}", _pageIndex, ex);
            }
        }

        /// <summary>
        /// The embedded chart document: chart:chart's class (bar, line, circle, ring), size and
        /// title, the chart properties of its plot area's style, and each row of its local table as
        /// the row's cells in order.
        /// </summary>
        private void ParseChart(LOSlideChartData chartData, NodeElement documentNode)
        {
            NodeElement chartNode = documentNode.FirstNode("office:body").FirstNode("office:chart").FirstNode("chart:chart");
            if (!chartNode.IsValid())
            {
                return;
            }
            // A class not listed here leaves the chart type as it was.
            switch (chartNode.AttributeString("chart:class"))
            {
                case "chart:bar":
                    chartData.type = ChartType.BarChart;
                    break;
                case "chart:line":
                    chartData.type = ChartType.LineChart;
                    break;
                case "chart:circle":
                    chartData.type = ChartType.CircleChart;
                    break;
                case "chart:ring":
                    chartData.type = ChartType.CircleRingChart;
                    break;
            }
            chartData.width = ToPixel(chartNode.AttributeString("svg:width"));
            chartData.height = ToPixel(chartNode.AttributeString("svg:height"));
            chartData.titleName = chartNode.FirstNode("chart:title").FirstNode("text:p").GetValue();

            string plotStyle = chartNode.FirstNode("chart:plot-area").AttributeString("chart:style-name");
            // Every automatic style is scanned, and a later style with the same name replaces the
            // properties read before; nothing is read when the plot area has no style name.
            for (NodeElement styleNode = documentNode.FirstNode("office:automatic-styles").FirstNode("style:style"); styleNode.IsValid(); styleNode = styleNode.NextSibling("style:style"))
            {
                if (!string.IsNullOrEmpty(plotStyle) && styleNode.AttributeString("style:name") == plotStyle)
                {
                    chartData.styleProperties = new StyleChartProperties();
                    StylePropertiesReadUtility.ReadChartProperties(styleNode.FirstNode("style:chart-properties"), chartData.styleProperties);
                }
            }

            NodeElement tableNode = chartNode.FirstNode("table:table");
            // Only header-row and row groups are read; a header row, if present, becomes the first
            // entry, ahead of the data rows.
            for (NodeElement rows = tableNode.FirstNode(); rows.IsValid(); rows = rows.NextSibling())
            {
                if (rows.GetName() != "table:table-header-rows" && rows.GetName() != "table:table-rows")
                {
                    continue;
                }
                for (NodeElement row = rows.FirstNode("table:table-row"); row.IsValid(); row = row.NextSibling("table:table-row"))
                {
                    ChartCrossInfo crossInfo = new ChartCrossInfo();
                    for (NodeElement cell = row.FirstNode("table:table-cell"); cell.IsValid(); cell = cell.NextSibling("table:table-cell"))
                    {
                        // One string per cell, taken from its first paragraph, in document order.
                        crossInfo.barInfoList.Add(cell.FirstNode("text:p").GetValue());
                    }
                    chartData.chartCrossInfoList.Add(crossInfo);
                }
            }
        }

        private static float ToPixel(string length)
        {
            float centimeter;
            // "2.5cm" parses to 2.5, which is converted with 72f; an empty value, other units or
            // unparsable text give 0.
            return !string.IsNullOrEmpty(length) && float.TryParse(length.Replace("cm", string.Empty), out centimeter) ? UnitConverter.CentimeterToPixel(centimeter, 72f) : 0f;
        }
    }
}
