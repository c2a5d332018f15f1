/*
 * A chart item's data is either a live 3D chart backed by ChartInfo or, when IsRealItem is false,
 * an SVG chart with a cached svg string. Width and Height hide the base properties. For a live
 * chart with ChartInfo, reads come from ChartInfo and writes go to both ChartInfo and the base,
 * keeping them in step. SVG charts use only the base values. Code that holds the object as
 * BaseData reaches the base properties and skips this syncing. SetChartInfo swaps in a ChartInfo
 * built from a template.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class ItemDataChart : BaseData
    {
        /// <summary>
        /// svg 图片缓存 
        /// </summary>
        public string svgContent;

        public bool IsSVGChart
        {
            get { return !IsRealItem; }
        }

        public new float Width
        {
            get
            {
                if (!IsSVGChart && this.ChartInfo != null)
                {
                    return this.ChartInfo.width;
                }
                return base.Width;
            }
            set
            {
                if (!IsSVGChart && this.ChartInfo != null)
                {
                    this.ChartInfo.width = value;
                }
                base.Width = value;
            }
        }

        public new float Height
        {
            get
            {
                if (!IsSVGChart && this.ChartInfo != null)
                {
                    return this.ChartInfo.height;
                }
                return base.Height;
            }
            set
            {
                if (!IsSVGChart && this.ChartInfo != null)
                {
                    this.ChartInfo.height = value;
                }
                base.Height = value;
            }
        }

        public ChartInfo ChartInfo { get; set; }

        public _3DPPT_IMAGE.ItemDataImage chartImageData;
        public float Depth;

        /// <summary>
        /// 是否是图片
        /// </summary>
        public bool IsImage;

        private bool isImage = false;
        public float scale = 1f;

        /// <summary>
        /// ChartInfo is assigned before Width and Height, so for a live chart the 500×343 defaults
        /// are written into it too.
        /// </summary>
        public ItemDataChart(ChartInfo chartInfo)
        {
            this.ChartInfo = chartInfo;
            this.LocalScale = Vector3.one;
            this.Width = 500;
            this.Height = 343;
        }

        public ItemDataChart()
        {
            this.ChartInfo = new ChartInfo();
            this.LocalScale = Vector3.one;
            this.Width = 500;
            this.Height = 343;
        }

        /// <summary>
        /// 根据传入的图表模板参数设置图表item
        /// </summary>
        /// <param name="chartTemplate"></param>
        public void SetChartInfo(ChartTemplate chartTemplate)
        {
            // The new ChartInfo takes the current size before the template is applied.
            ChartInfo chartInfo = new ChartInfo();
            chartInfo.width = Width;
            chartInfo.height = Height;
            LocalRotation = new Vector3(chartTemplate.rotateX, chartTemplate.rotateY, chartTemplate.rotateZ);
            // The template rotation is also kept as OriginRotation.
            OriginRotation = LocalRotation;
            chartInfo.SetChartInfo(chartTemplate);
            // Depth and title are set after the template, so they win over whatever the template
            // applied. The finished ChartInfo replaces the old one only at the end.
            chartInfo.Depth = SingletonBase<ChartConfig>.Instance.chartDepth;
            chartInfo.chartTitle.title.Text = ChartConfig.ChartTitle;
            this.ChartInfo = chartInfo;
        }
    }
}
