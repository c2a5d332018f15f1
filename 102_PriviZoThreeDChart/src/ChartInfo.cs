/*
 * Holds the settings of one chart (its data table, series materials, size, padding and pie radii)
 * and builds them from a chart template. SetChartInfo copies the template's 2D data into a
 * ChartTable whose row 0 and column 0 hold labels. It then makes one material per data series: one
 * per data row for pie charts, one per data column for the others. The row and column edit methods
 * first ask the table to change, and only when it reports success do they add or drop the material
 * at the matching series position. Width must be set before SetChartInfo because the pie radii are
 * taken from it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.ThreeDChart
{
    [Serializable]
    public class ChartInfo
    {
        /// <summary>
        /// A new GUID string per instance; it is passed to ChartMaterialPool.Delete with each
        /// material that a row or column removal drops.
        /// </summary>
        public string chartId;

        public ChartTable table;

        public ChartVerticalAxisData chartVerticalAxisData;

        /// <summary>
        /// One entry per data series, in series order: index k belongs to data row k+1 for pie
        /// charts and to data column k+1 otherwise, because row 0 and column 0 hold labels.
        /// </summary>
        public List<ChartMaterialInfo> materials;

        public ChartType chartType;

        /// <summary>
        /// Copied from the template's chartId; the value 2 doubles the depth of pie and line charts
        /// and gives pie charts a non-zero inner radius.
        /// </summary>
        public int childChartIndex;

        public ChartTitle chartTitle;

        /// <summary>
        /// Read by SetChartInfo for the pie outer radius and by DrawAreaWidth.
        /// </summary>
        public float width = 0;

        public float height = 0;

        public float itemWidth = 0;

        public float itemHeight = 0;

        /// <summary>
        /// Base depth, set from ChartConfig.chartDepth by SetChartInfo; GetDepth and DrawAreaDepth
        /// derive their values from it.
        /// </summary>
        public float Depth = 0;

        public float outerCircleRadius = 0;

        public float innerCircleRadius = 0;

        public float pieSectorStartAngle = 0;

        public float leftPadding;

        public float rightPadding;

        public float topPadding;

        public float bottomPadding;

        public bool is3D = false;

        public string imagePath;

        /// <summary>
        /// 图表默认材质
        /// </summary>
        [Regardless]
        public Material[] chartMat;

        [Regardless]
        public Material[] chartLegendMat;

        /// <summary>
        /// Doubles Depth only for pie and line charts whose childChartIndex is 2; for example Depth
        /// 0.3 gives 0.6 there and 0.3 in every other case.
        /// </summary>
        public float GetDepth()
        {
            if (chartType == ChartType.Pie && childChartIndex == 2)
            {
                return Depth * 2;
            }
            else if (chartType == ChartType.Line && childChartIndex == 2)
            {
                return Depth * 2;
            }
            else
            {
                return Depth;
            }
        }

        /// <summary>
        /// Creates an empty table, axis data, material list and title so none of these members is
        /// null, and reads the title font size from the ChartConfig singleton at construction time.
        /// </summary>
        public ChartInfo()
        {
            chartId = Guid.NewGuid().ToString();
            table = new ChartTable();
            chartVerticalAxisData = new ChartVerticalAxisData();
            materials = new List<ChartMaterialInfo>();
            chartTitle = new ChartTitle();
            chartTitle.title = new ItemDataText();
            chartTitle.fontSize = SingletonBase<ChartConfig>.Instance.titleTextSize;
        }

        /// <summary>
        /// Rebuilds the table and materials from the template and replaces the old ones as a whole;
        /// chart type, child index and depth are overwritten, while width, height and padding keep
        /// their current values.
        /// </summary>
        public void SetChartInfo(ChartTemplate chartTemplate)
        {
            chartType = chartTemplate.chartType;
            childChartIndex = chartTemplate.chartId;
            Depth = SingletonBase<ChartConfig>.Instance.chartDepth;
            chartTitle.isShow = true;

            ChartTable chartTable = new ChartTable();
            List<ChartMaterialInfo> chartMaterials = new List<ChartMaterialInfo>();

            chartTable.Rows = new List<ChartTableRow>();
            // The first dimension of chartData gives rows and the second gives columns, so row 0
            // and column 0 of the grid carry the labels.
            chartTable.rowCount = chartTemplate.chartData.GetLength(0);
            chartTable.columnCount = chartTemplate.chartData.GetLength(1);

            switch (chartType)
            {
                case ChartType.Pie:
                    // A pie has one sector per data row, so the header row is skipped: a 5 by 2
                    // data grid yields 4 materials. Template colour names are looked up first;
                    // past the end of the template's list a solid colour is picked by series
                    // index.
                    for (int i = 0; i < chartTable.rowCount - 1; i++)
                    {
                        if (i < chartTemplate.chartMaterial.Length)
                        {
                            chartMaterials.Add(GetChartMaterial(chartTemplate.chartMaterial[i]));
                        }
                        else
                        {
                            ChartMaterialInfo materialInfo = new ChartMaterialInfo();
                            materialInfo.materialType = ChartMaterialType.Color;
                            materialInfo.color1 = ChartUtility.DataColumnSolidColor(i);
                            chartMaterials.Add(materialInfo);
                        }
                    }
                    pieSectorStartAngle = 160;
                    // Uses the current width, so width must already be set; width 10 gives outer
                    // radius 5 and, for child index 2, inner radius 1.
                    outerCircleRadius = width * 0.5f;
                    if (childChartIndex == 2)
                    {
                        innerCircleRadius = outerCircleRadius * 0.2f;
                    }
                    else
                    {
                        innerCircleRadius = 0;
                    }
                    break;
                case ChartType.Line:
                    // Line series are columns, so the label column is skipped: a 5 by 3 grid
                    // yields 2 materials.
                    for (int i = 0; i < chartTable.columnCount - 1; i++)
                    {
                        if (i < chartTemplate.chartMaterial.Length)
                        {
                            chartMaterials.Add(GetChartMaterial(chartTemplate.chartMaterial[i]));
                        }
                        else
                        {
                            ChartMaterialInfo materialInfo = new ChartMaterialInfo();
                            materialInfo.materialType = ChartMaterialType.Color;
                            materialInfo.color1 = ChartUtility.DataColumnSolidColor(i);
                            chartMaterials.Add(materialInfo);
                        }
                    }
                    break;
                case ChartType.Histogram:
                // Histogram and any other chart type share this column-based path.
                default:
                    for (int i = 0; i < chartTable.columnCount - 1; i++)
                    {
                        if (i < chartTemplate.chartMaterial.Length)
                        {
                            chartMaterials.Add(GetChartMaterial(chartTemplate.chartMaterial[i]));
                        }
                        else
                        {
                            ChartMaterialInfo materialInfo = new ChartMaterialInfo();
                            materialInfo.materialType = ChartMaterialType.Color;
                            materialInfo.color1 = ChartUtility.DataColumnSolidColor(i);
                            chartMaterials.Add(materialInfo);
                        }
                    }
                    break;
            }

            // Every cell, labels included, is stored with its own row and column index, which
            // ChartTable later uses to place values.
            for (int i = 0; i < chartTable.rowCount; i++)
            {
                ChartTableRow chartTableRow = new ChartTableRow();
                chartTableRow.RowItems = new List<ChartTableCell>();
                for (int j = 0; j < chartTable.columnCount; j++)
                {
                    ChartTableCell chartTableCell = new ChartTableCell();
                    chartTableCell.Value = chartTemplate.chartData[i, j];
                    chartTableCell.RowIndex = i;
                    chartTableCell.ColumnIndex = j;
                    chartTableRow.RowItems.Add(chartTableCell);
                }
                chartTable.Rows.Add(chartTableRow);
            }

            table = chartTable;
            materials = chartMaterials;
        }

        /// <summary>
        /// Searches every palette in ChartTemplateData.ChartColorList for the first colour whose
        /// name equals colorName and converts it into a new material. It returns null when no
        /// colour matches, and SetChartInfo adds that null to the list as it is.
        /// </summary>
        private ChartMaterialInfo GetChartMaterial(string colorName)
        {
            List<List<ChartColor>> chartsColors = ChartTemplateData.ChartColorList;

            for (int i = 0; i < chartsColors.Count; i++)
            {
                List<ChartColor> chartColors = chartsColors[i];
                for (int j = 0; j < chartColors.Count; j++)
                {
                    ChartColor chartColor = chartColors[j];
                    if (chartColor.colorName == colorName)
                    {
                        ChartMaterialInfo chartMaterial = new ChartMaterialInfo();
                        // colorType is cast to ChartMaterialType; a value outside these three
                        // cases leaves the new material at its defaults but still returns it.
                        switch ((ChartMaterialType)chartColor.colorType)
                        {
                            case ChartMaterialType.Color:

                                chartMaterial.materialType = ChartMaterialType.Color;
                                chartMaterial.color1 = MathfHelper.ParseHexstringToColor(chartColor.colorData);
                                break;
                            case ChartMaterialType.Gradient:
                                chartMaterial.materialType = ChartMaterialType.Gradient;
                                string[] colors = chartColor.colorData.Split(',');
                                // Only a three-part comma list fills the gradient: its second and
                                // third parts become color1 and color2 and the first part is not
                                // read. Any other length leaves both colours at their defaults.
                                if (colors.Length == 3)
                                {
                                    chartMaterial.color1 = MathfHelper.ParseHexstringToColor(colors[1]);
                                    chartMaterial.color2 = MathfHelper.ParseHexstringToColor(colors[2]);
                                }
                                break;
                            case ChartMaterialType.Texture:
                                chartMaterial.materialType = ChartMaterialType.Texture;
                                chartMaterial.texture = chartColor.colorData;
                                break;
                        }
                        return chartMaterial;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Width left after horizontal padding; width 10 with padding 1 and 2 gives 7.
        /// </summary>
        public float DrawAreaWidth
        {
            get
            {
                return width - (leftPadding + rightPadding);
            }
        }

        public float DrawAreaHeight
        {
            get
            {
                return height - (topPadding + bottomPadding);
            }
        }

        /// <summary>
        /// A third of GetDepth; Depth 0.3 on a pie with child index 2 gives 0.6 / 3 = 0.2.
        /// </summary>
        public float DrawAreaDepth
        {
            get
            {
                return (GetDepth()) * (1f / 3f);
            }
        }

        public float DrawAreaOuterCircleRadius
        {
            get
            {
                return outerCircleRadius;
            }
        }

        public float DrawAreaInnerCircleRadius
        {
            get
            {
                return innerCircleRadius;
            }
        }

        /// <summary>
        /// The table checks the row limit and index first. Only pie charts keep a material per row;
        /// the others colour series by column, so adding a row gives them no new material.
        /// </summary>
        public void InsertRow(int insertIndex, ChartTableRow chartTableRow)
        {
            if (table.InsertRow(chartType, insertIndex, chartTableRow) == true)
            {
                if (chartType == ChartType.Pie)
                {
                    // Table row 0 holds labels, so row r owns material r-1.
                    int materialIndex = insertIndex - 1;
                    if (materialIndex >= 0)
                    {
                        // The new material copies the one before the insert slot, clamped to the
                        // first; inserting at row 3 copies materials[1] into slot 2. Inserting at
                        // row 0 adds no material.
                        ChartMaterialInfo chartMaterial = materials[Math.Max(materialIndex - 1, 0)];
                        ChartMaterialInfo newChartMaterial = new ChartMaterialInfo();
                        newChartMaterial.materialType = chartMaterial.materialType;
                        newChartMaterial.color1 = chartMaterial.color1;
                        newChartMaterial.color2 = chartMaterial.color2;
                        newChartMaterial.texture = chartMaterial.texture;
                        materials.Insert(materialIndex, newChartMaterial);
                    }
                }
            }
        }

        /// <summary>
        /// For pie charts, drops the material of table row removeIndex (materials[removeIndex-1])
        /// after releasing it from ChartMaterialPool under this chart's id. Other chart types keep
        /// their materials.
        /// </summary>
        public void RemoveRow(int removeIndex)
        {
            if (table.RemoveRow(removeIndex) == true)
            {
                if (chartType == ChartType.Pie)
                {
                    if (removeIndex <= materials.Count)
                    {
                        ChartMaterialPool.Delete(chartId, materials[removeIndex - 1]);
                        materials.RemoveAt(removeIndex - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike InsertRow, this adds a material for every chart type once the table accepts the
        /// column, using the same copy rule: column c gets a copy of materials[max(c-2,0)] at slot
        /// c-1.
        /// </summary>
        public void InsertColumn(int insertIndex, List<ChartTableCell> columnTableCells)
        {
            if (table.InsertColumn(chartType, insertIndex, columnTableCells) == true)
            {
                int materialIndex = insertIndex - 1;
                if (materialIndex >= 0)
                {
                    ChartMaterialInfo chartMaterial = materials[Math.Max(materialIndex - 1, 0)];
                    ChartMaterialInfo newChartMaterial = new ChartMaterialInfo();
                    newChartMaterial.materialType = chartMaterial.materialType;
                    newChartMaterial.color1 = chartMaterial.color1;
                    newChartMaterial.color2 = chartMaterial.color2;
                    newChartMaterial.texture = chartMaterial.texture;
                    materials.Insert(materialIndex, newChartMaterial);
                }
            }
        }

        /// <summary>
        /// Pie materials follow rows, so only non-pie charts drop the material of the removed
        /// column, after it is released from ChartMaterialPool.
        /// </summary>
        public void RemoveColumn(int removeIndex)
        {
            if (table.RemoveColumn(removeIndex) == true)
            {
                if (chartType != ChartType.Pie)
                {
                    if (removeIndex <= materials.Count)
                    {
                        ChartMaterialPool.Delete(chartId, materials[removeIndex - 1]);
                        materials.RemoveAt(removeIndex - 1);
                    }
                }
            }
        }
    }
}
