/*
 * Declares the option enums, small data structs and cell interface that the chart builders share.
 * Numeric enum values matter where they are cast to int, as the histogram builder does when it
 * passes its HistogramType to the range calculation.
 */
using UnityEngine;
using System;

namespace PriviZo.ThreeDChart
{
    public enum ChartMaterialType
    {
        Color,
        Gradient,//渐变
        Texture
    }

    public enum LineChartType
    {
        NormalLineChart = 1,
        LineChart3D = 2,
        StackLineChart = 3
    }
    public enum PieChartType
    {
        NormalPieChartType = 1,
        PaddingPieChartType = 2
    }
    public enum HistogramType
    {
        ClusterGraphCube = 1,
        ClusterGraphCylinder = 2,
        StackedColumnChart = 3,
        PercentageStackedColumnChart = 4
    }

    public enum ChartType
    {
        Histogram = 0,
        Line      = 1,
        Pie       = 2,
        None      = 4
    }

    [Serializable]
    public enum ChartColliderType
    {
        None,
        BoxCollider,
        MeshCollider//柱子样式改变会影响碰撞体的形状
    }

    /// <summary>
    /// 渐变颜色值
    /// </summary>
    public struct GradientColor
    {
        public Color32 color1;
        public Color32 color2;
    }

    /// <summary>
    /// Groups one pie cell's data in a single value-type record: its table position, its previous
    /// and new value and angle, its ring radii and depth, and its direction flags.
    /// </summary>
    public struct PieChartControlInfo
    {
        public ChartInfo chartInfo;
        public Transform controlTran;       
        public Transform dataColumnTran;
        public int rowIndex;
        public int columnIndex;
        public float oldValue;
        public float newValue;
        public float oldAngle;
        public float newAngle;
        public float outerCircleRadius;
        public float innerCircleRadius;
        public float depth;
        public bool isClockwiseIncreasing;
        public bool isReverse;
    }

    /// <summary>
    /// Contract for a table cell that stores its content as a string, along with its row and column
    /// position.
    /// </summary>
    public interface IChartTableCell
    {
        string Value { get; set; }
        int RowIndex { get; set; }
        int ColumnIndex { get; set; }
    }
}
