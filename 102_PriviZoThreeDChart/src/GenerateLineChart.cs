/*
 * Builds or refreshes a line chart. It ensures a root object with a GraphAndChart component, then
 * attaches the title, legend and 2D axis in that order. Drawing is handed to the LineChartBase
 * subtype chosen by chartInfo.childChartIndex, and finally chartInfo is stored on the resulting
 * GraphAndChart and its data copied across.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ThreeDChart {
    /// <summary>
    /// Generate line chart.
    /// </summary>
    public class GenerateLineChart : GenerateChartBase {

        public override GameObject GetChart(GameObject oldChart, ChartInfo chartInfo) {
            GameObject gameObject = oldChart;

            if (gameObject == null) {
                gameObject = new GameObject("LineChart", typeof(GraphAndChart));
            }

            CrateTitle(gameObject.transform, chartInfo);
            ChartLegend.AttachLegend(gameObject.transform, chartInfo);
            ChartAxis2D.AttachAxis(gameObject.transform, chartInfo);

            LineChartBase lineChart = null;
            // The index is cast to LineChartType; any value not listed in the switch falls back to
            // a NormalLineChart.
            LineChartType lineChartType = (LineChartType)chartInfo.childChartIndex;
            switch (lineChartType) {
                case LineChartType.NormalLineChart:
                    lineChart = new NormalLineChart();
                    break;
                case LineChartType.LineChart3D:
                    lineChart = new LineChart3D();
                    break;
                case LineChartType.StackLineChart:
                    lineChart = new StackLineChart();
                    break;
                default:
                    lineChart = new NormalLineChart();
                    break;
            }
            // The subtype returns the object to use from here on, so GraphAndChart is read from
            // that returned object, not the original.
            gameObject = lineChart.GetChart(gameObject, chartInfo, lineChartType);

            GraphAndChart graphAndChart = gameObject.GetComponent<GraphAndChart>();
            graphAndChart.chartInfo = chartInfo;
            CopyDataToChart(chartInfo, graphAndChart);

            return gameObject;
        }
    }
}
