/*
 * Builds or refreshes a histogram chart object. It picks a histogram implementation from
 * chartInfo.childChartIndex and attaches the title, legend and 2D axis. It then lets the
 * implementation build the chart, and finally stores chartInfo on the GraphAndChart component and
 * copies the data to it.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class GenerateHistogramGraph : GenerateChartBase
    {
        public override GameObject GetChart(GameObject oldChart, ChartInfo chartInfo)
        {
            GameObject chartObj = oldChart;
            if(chartObj == null)
            {
                chartObj = new GameObject("Histogram", typeof(GraphAndChart));
            }

            HistogramBase histogram = null;
            // Cube and cylinder cluster charts share ClusterHistogram, which also receives the
            // type. An index outside these four cases leaves histogram null, and the GetChart call
            // below then throws a NullReferenceException.
            HistogramType type = (HistogramType)chartInfo.childChartIndex;
            switch(type)
            {
                case HistogramType.ClusterGraphCube:
                case HistogramType.ClusterGraphCylinder:
                    histogram = new ClusterHistogram();
                    break;
                case HistogramType.StackedColumnChart:
                    histogram = new StackedColumnHistogram();
                    break;
                case HistogramType.PercentageStackedColumnChart:
                    histogram = new PercentageStackedColumnHistogram();
                    break;
            }

            CrateTitle(chartObj.transform, chartInfo);
            ChartLegend.AttachLegend(chartObj.transform, chartInfo);
            ChartAxis2D.AttachAxis(chartObj.transform, chartInfo);
            chartObj = histogram.GetChart(chartObj, chartInfo, type);

            Transform drawArea = ChartUtility.GetNode("DrawArea", chartObj.transform);
            GraphAndChart andChart = chartObj.GetComponent<GraphAndChart>();
            andChart.chartInfo = chartInfo;
            CopyDataToChart(chartInfo, andChart);
            
            return chartObj;
        }
    }
}
