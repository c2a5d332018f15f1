/*
 * Applies a shape's line settings to its SVG asset. OnUpdate collects every element of an
 * SVGAssetNew and writes stroke width, color, dash array and opacity from LineData. Clone copies
 * the settings and keeps the same asset.
 */
using UnityEngine;
using SVGImporter.Utils;
using SVGImporter.Rendering;
using System.Collections.Generic;
using SVGImporter;
using SVGImporter.Data;

namespace PriviZo.ShapeComponent
{
    public class LineStyleProperty : ILineStyleProperty
    {
        /// <summary>
        /// Replaces LineData.Opacity as stroke opacity while Shape2DManager.Instance.IsDrag is
        /// true.
        /// </summary>
        float dragOpacity = 0.4f;

        public LineStyleProperty(ISvg svgAsset)
        {
            SvgAsset = svgAsset;
            LineData = new LineData();
        }

        /// <summary>
        /// 线条样式
        /// </summary>
        /// <param name="svgAsset"></param>
        /// <param name="data"></param>
        public LineStyleProperty(ISvg svgAsset, LineData data)
        {
            SvgAsset = svgAsset;
            LineData = data;
        }

        /// <summary>
        /// Shape2DFactory sets this to true only for shapes in the 公共线形 group.
        /// </summary>
        public bool IsLineType { get; set; }
        /// <summary>
        /// 线条数据
        /// </summary>
        public LineData LineData { get; set; }
        /// <summary>
        /// 线条资产
        /// </summary>
        public ISvg SvgAsset { get; set; }

        /// <summary>
        /// 更新形状的线条属性
        /// </summary>
        public void OnUpdate()
        {
            SVGAssetNew svgAsset = SvgAsset as SVGAssetNew;
            List<ISVGElement> list = new List<ISVGElement>();
            if (svgAsset != null && svgAsset.Document != null && svgAsset.Document.rootElement != null && svgAsset.Document.rootElement.elementList != null)
            {
                svgAsset.RecursionFindElement(ref list, svgAsset.Document.rootElement.elementList);
            }
            // With no LineData, no element is changed even if elements were found.
            if (LineData != null)
            {
                // A 空心 line type gets zero stroke width; otherwise width is scaled, e.g. Width 3
                // gives 3 * 1.333 = 3.999.
                float width = LineData.PropertyLineType == PropertyLineType.空心 ? 0 : LineData.Width * 1.333f;
                float opacity = Shape2DManager.Instance.IsDrag ? dragOpacity : LineData.Opacity;
                foreach (ISVGElement element in list)
                {
                    element.paintable.strokeWidth = width;
                    element.paintable.strokeColor = LineData.Color;
                    element.paintable.dashArray = LineData.DashedArray;
                    element.paintable.strokeOpacity = opacity;
                }
            }  
        }
        /// <summary>
        /// Returns null instead of a copy when LineData is null.
        /// </summary>
        public ILineStyleProperty Clone()
        {
            if (LineData != null)
                return new LineStyleProperty(SvgAsset, LineData.Clone());
            else
                return null;
        }
    }
}
