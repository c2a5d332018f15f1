/*
 * Chart item on a slide: type, style, title, size and value rows, plus the shared graphic
 * properties and a BinaryData string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideChartData : LOSlideItemData, IGraphicInfo, IBinaryInfo
    {
        // 图表类型
        public ChartType type;
        // 图表样式
        public StyleChartProperties styleProperties;
        // 图表标题
        public string titleName;
        // 图表宽度
        public float width;
        // 图表高度
        public float height;
        // 图表指标
        public List<ChartCrossInfo> chartCrossInfoList = new List<ChartCrossInfo>();

        public PriviZo.PPTParseRender.LineInfo LineInfo { get; set; }

        public FillInfo FillInfo { get; set; }

        public PaddingInfo PaddingInfo { get; set; }

        public PriviZo.PPTParseRender.MirrorInfo MirrorInfo { get; set; }

        public ClipInfo ClipInfo { get; set; }

        public ImageEffectInfo ImageEffectInfo { get; set; }

        public string BinaryData { get; set; }
    }
}
