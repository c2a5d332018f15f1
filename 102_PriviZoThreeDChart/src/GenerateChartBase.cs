/*
 * The abstract base for chart generators. Each subclass implements GetChart to build or refresh a
 * chart GameObject from a ChartInfo. The base supplies two helpers: one lays out an optional title
 * and reserves its height in the chart's top padding, and one copies size and padding from the
 * ChartInfo onto a GraphAndChart.
 */
using UnityEngine;


using PriviZo.FlyingText3D;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// 所有图表类型的抽象类
    /// </summary>
    public abstract class GenerateChartBase
    {
        /// <summary>
        /// Gets the chart.
        /// </summary>
        /// <returns>The chart.</returns>
        /// <param name="oldChart">Old chart.</param>
        /// <param name="chartInfo">Chart info.</param>
        public abstract GameObject GetChart(GameObject oldChart, ChartInfo chartInfo);



        /// <summary>
        /// 加入标题节点
        /// </summary>
        /// <param name="chartTran">Chart tran.</param>
        /// <param name="chartInfo">Chart info.</param>
        protected void CrateTitle(Transform chartTran, ChartInfo chartInfo)
        {
            // The Title node is fetched even when the title is hidden, but nothing else happens in
            // that case.
            Transform title = ChartUtility.GetNode("Title", chartTran);
            if (chartInfo.chartTitle.isShow)
            {
                title.tag = Text3DSetting.TextTag;

                title.localPosition = Vector3.zero;





                TextInfo titleInfo;
                // When no paragraph data is stored, the title is built from its font size and
                // text, centered. The result is copied back into the title data, so later calls
                // take the else branch.
                if (chartInfo.chartTitle.title.ParagraphInfo == null || chartInfo.chartTitle.title.ParagraphInfo.Count == 0)
                {
                    titleInfo = ChartUtility.GetTextInfo(chartInfo.chartTitle.fontSize, chartInfo.chartTitle.title.Text, Justify.Center, true);

                    // The title wraps at the draw area width, so its layout depends on the padding
                    // in force when this method runs.
                    titleInfo.maxWidth = chartInfo.DrawAreaWidth;//使用dataModel的逻辑设置宽度
                    chartInfo.chartTitle.title.CopyFrom(titleInfo);
                }
                else
                {
                    titleInfo = TextInfo.ParseTextInfo(chartInfo.chartTitle.title);
                    titleInfo.maxWidth = chartInfo.DrawAreaWidth;//使用dataModel的逻辑设置宽度
                }


                // An existing title text object is passed to FlyingText.GetObject so it can be
                // rebuilt in place rather than duplicated.
                var titleText = title.GetComponentInChildren<TextObjectInfo>();
                GameObject titleObj = FlyingText.GetObject(titleText == null ? null : titleText.gameObject, null, titleInfo, false);
                titleObj.transform.SetParent(title, false);


                TextObjectInfo titleTextInfo = titleObj.GetComponent<TextObjectInfo>();
                // The title is centered at half the chart height minus the padding and half its
                // own height, so its top edge sits titleYPadding below the chart's top.
                titleObj.transform.localPosition = new Vector3(0, chartInfo.height * 0.5f - SingletonBase<ChartConfig>.Instance.titleYPadding - titleTextInfo.realHeight * 0.5f, 0);//放在最高的位置

                ((PriviZo.DataProvider.BaseData.BaseData)chartInfo.chartTitle.title).Width = 0;//指定是datamodelbase的属性，而不是predefinetext的属性
                ((PriviZo.DataProvider.BaseData.BaseData)chartInfo.chartTitle.title).Height = titleTextInfo.height;

                chartInfo.chartTitle.title.MaxWidth = chartInfo.DrawAreaWidth;//获得宽度
                float titleHeight = titleTextInfo.realHeight + SingletonBase<ChartConfig>.Instance.titleYPadding;//标题占据的高度
                // topPadding grows by the title's height plus padding on every call, so calling
                // this more than once for the same ChartInfo adds the space again.
                chartInfo.topPadding += titleHeight;


            }
        }

        /// <summary>
        /// Depth is taken from GetDepth() rather than from a field, while width, height and the
        /// four paddings are copied directly.
        /// </summary>
        protected void CopyDataToChart(ChartInfo from, GraphAndChart to)
        {
            to.width = from.width;
            to.height = from.height;
            to.depth = from.GetDepth();
            to.leftPadding = from.leftPadding;
            to.rightPadding = from.rightPadding;
            to.topPadding = from.topPadding;
            to.bottomPadding = from.bottomPadding;
        }
    }
}
