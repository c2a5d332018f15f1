/*
 * Holds the fill settings of one shape and paints them onto its SVG elements. OnUpdate collects
 * the elements of the bound SVGAssetNew and sets their fill colour and opacity for None and solid
 * fills; the other fill types leave the elements untouched.
 */
using System.Collections.Generic;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace PriviZo.ItemCut
{
	public class FillProperty : IFillProperty
	{
		public ISvg SvgAsset { get; set; }
		public FillData FillData { get; set; }

		public FillProperty(ISvg svgAsset)
        {
			SvgAsset = svgAsset;
			FillData = new FillData();
        }
		public FillProperty(ISvg svgAsset,FillData data)
        {
			SvgAsset = svgAsset;
			FillData = data;
        }

		public void OnUpdate()
        {

			// None hides the fill with opacity 0 while still writing the colour; Linear, Radial
			// and Texture make no change here.
			switch(FillData.FillType)
            {
				case FillType.None:
					{
						SetPureColor(true);
					}
					break;
				case FillType.solidColor:
					{
						SetPureColor(false);
					}
					break;
				case FillType.Linear:
					{
						
					}
					break;
				case FillType.Radial:
					{
						
					}
					break;
				case FillType.Texture:
					{

					}
					break;
            }
        }

		/// <summary>
		/// The copy shares the same SVG asset but gets its own FillData clone.
		/// </summary>
		public IFillProperty Clone()
        {
			return new FillProperty(SvgAsset, FillData.Clone());
        }

		private float dragOpacity = 0.4f;

		void SetPureColor(bool isnonecolor)
        {
			SVGAssetNew Shape2D = SvgAsset as SVGAssetNew;

			List<ISVGElement> listElement = new List<ISVGElement>();

			if (Shape2D != null&& Shape2D.Document!=null&& Shape2D.Document.rootElement!=null&& Shape2D.Document.rootElement.elementList!=null)
			{
				Shape2D.RecursionFindElement(ref listElement, Shape2D.Document.rootElement.elementList);

				// While a drag is in progress the fill is drawn at a fixed 0.4 opacity instead of
				// the stored one.
				float tempOpacity = Shape2DManager.Instance.IsDrag ? dragOpacity : FillData.Opacity;

				foreach (var element in listElement)
				{
					element.paintable.fillOpacity = isnonecolor ? 0f : tempOpacity;
					element.paintable.fillColor = FillData.SvgColor;
				}
			}
		}
	}
}
