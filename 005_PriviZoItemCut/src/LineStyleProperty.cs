/*
 * Holds the outline settings of one shape and writes them onto its SVG elements. OnUpdate gathers
 * every element of the bound SVGAssetNew and sets stroke width, colour, dash and opacity from
 * LineData.
 */
using System.Collections.Generic;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace PriviZo.ItemCut
{
	public class LineStyleProperty : ILineStyleProperty
	{
		public bool IsLineType { get; set; }
		public LineData LineData { get; set; }
		public ISvg SvgAsset { get; set; }
        private float dragOpacity = 0.4f;
        public LineStyleProperty(ISvg svgAsset)
		{
			SvgAsset = svgAsset;
			LineData = new LineData();
		}
		public LineStyleProperty(ISvg svgAsset,LineData data)
		{
			SvgAsset = svgAsset;
			LineData = data;
		}

		public void OnUpdate()
		{
			SVGAssetNew Shape2D = SvgAsset as SVGAssetNew;

			

			List<ISVGElement> listElement=new List<ISVGElement>();
			if (Shape2D != null&& Shape2D.Document!=null&& Shape2D.Document.rootElement!=null&& Shape2D.Document.rootElement.elementList!=null)
			{
				Shape2D.RecursionFindElement(ref listElement, Shape2D.Document.rootElement.elementList);

				if (LineData != null)
				{
					// A hidden line gets width 0; otherwise the stored width is multiplied by
					// 1.333, so 3 becomes 3.999.
					float weight = LineData.PropertyLineType == PropertyLineType.None ? 0f : LineData.Width * 1.333f;
					// While dragging, strokes use a fixed 0.4 opacity.
					float tempOpacity = Shape2DManager.Instance.IsDrag ? dragOpacity : LineData.Opacity;

					foreach (var element in listElement)
					{
						element.paintable.strokeWidth = weight;
						element.paintable.strokeColor = LineData.Color;
						element.paintable.dashArray = LineData.DashedArray;
						element.paintable.strokeOpacity = tempOpacity;
					}
				}
			}

		}

		/// <summary>
		/// Returns null when there is no LineData; otherwise the copy shares the SVG asset and
		/// clones LineData.
		/// </summary>
		public ILineStyleProperty Clone()
		{
			if (LineData != null)
			{
				return new LineStyleProperty(SvgAsset, LineData.Clone());
			}
			return null;
		}
	}
}
