/*
 * Builds or refreshes a pie chart. It ensures a root with a GraphAndChart component and attaches
 * the title and legend. Drawing is handed to the PieChartBase subtype chosen by
 * chartInfo.childChartIndex, and finally chartInfo is stored on the returned object's
 * GraphAndChart and its data copied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ThreeDChart {
    /// <summary>
    /// Generate pie chart.
    /// </summary>
    public class GeneratePieChart : GenerateChartBase {
        public override GameObject GetChart(GameObject oldChart, ChartInfo chartInfo) {
            GameObject gameObject = oldChart;

            if (gameObject == null) {
                gameObject = new GameObject("PieChart", typeof(GraphAndChart));
            }

            CrateTitle(gameObject.transform, chartInfo);
            ChartLegend.AttachLegend(gameObject.transform, chartInfo);

            PieChartBase pieChart = null;
            // The index is cast to PieChartType; values not listed fall back to a NormalPieChart.
            PieChartType pieChartType = (PieChartType)chartInfo.childChartIndex;
            switch (pieChartType) {
                case PieChartType.NormalPieChartType:
                    pieChart = new NormalPieChart();
                    break;
                case PieChartType.PaddingPieChartType:
                    pieChart = new PaddingPieChart();
                    break;
                default:
                    pieChart = new NormalPieChart();
                    break;
            }
            gameObject = pieChart.GetChart(gameObject, chartInfo, pieChartType);

            GraphAndChart graphAndChart = gameObject.GetComponent<GraphAndChart>();
            graphAndChart.chartInfo = chartInfo;
            CopyDataToChart(chartInfo, graphAndChart);

            return gameObject;
        }
    }
}
