/*
 * A chart's type, style, title, size and value rows, matching LOSlideChartData's fields;
 * chartCrossInfoList starts empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class ChartInfo
    {
        // 图表类型
        public ChartType chartType;
        // 图表样式
        public StyleChartProperties styleChartProperties;
        // 图表标题
        public string chartTitleName;
        // 图表宽度
        public float chartWidth;
        // 图表高度
        public float chartHeight;
        // 图表指标
        public List<ChartCrossInfo> chartCrossInfoList = new List<ChartCrossInfo>();
    }
}
