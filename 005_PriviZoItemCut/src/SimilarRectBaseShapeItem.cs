using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Document;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;
namespace PriviZo.ItemCut
{
	public class SimilarRectBaseShapeItem : IItemShape, IVertexEdit
	{
		private eTransfromType _needFlip = eTransfromType.eTransNone;

		public ISvg SvgAssets { get; set; }

		public Shape2DProperty Property { get; set; }

		public eTransfromType NeedFlip
		{
			get
			{
				return _needFlip;
			}
			set
			{
				_needFlip = value;
			}
		}

		public void Fresh()
		{
			SVGAssetNew sVGAssetNew = SvgAssets as SVGAssetNew;
			// Properties are updated and bound to this asset before the dash and cap settings are
			// written, so those settings are applied on top of the current fill and line state.
			Property.OnUpdateProperty();
			Property.FillProperty.SvgAsset = SvgAssets;
			Property.LineStyleProperty.SvgAsset = SvgAssets;
			// The on-screen size comes from the RectTransform of the SVG component. Without it
			// there is no size to scale to, so the method logs the error and returns before
			// touching the document.
			RectTransform rectTransform = SvgAssets.SvgComponent.gameObject.GetComponent<RectTransform>();
			if (rectTransform == null)
			{
				Debug.LogError("Isvg Render is null");
                return;
			}
			// Every branch below picks targets by the shape of the document tree (9 root children,
			// 2 root children, or anything else). The dashed and solid paths walk the same trees;
			// the dashed one also writes a dash array, and the solid one sets a butt cap instead
			// of a round cap.
			if (Property.LineStyleProperty.LineData.DashedType == DashedLineType.fixdash)
			{
				// In the nine-child layout, child 0 is a group whose paths may sit one or two
				// levels deep. The remaining children (indices 1 to 8) are handled by the loop at
				// the end of this block.
				if (sVGAssetNew.Document.rootElement.elementList.Count == 9)
				{
					SVGElement sVGElement = sVGAssetNew.Document.rootElement.elementList[0] as SVGElement;
					for (int i = 0; i < sVGElement.elementList.Count; i++)
					{
						if (sVGElement.elementList[i] is SVGPathElement sVGPathElement)
						{
							sVGPathElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							// A dash array of {1, 24} with round caps gives short round dots
							// spaced 24 units apart. The two-child layout below uses a 30-unit gap
							// instead.
							sVGPathElement.paintable.dashArray = new float[2] { 1f, 24f };
							sVGPathElement.IsClosedShape = false;
							continue;
						}
						SVGElement sVGElement2 = sVGElement.elementList[i] as SVGElement;
						for (int j = 0; j < sVGElement2.elementList.Count; j++)
						{
							SVGPathElement sVGPathElement2;
							if ((sVGPathElement2 = sVGElement2.elementList[j] as SVGPathElement) != null)
							{
								sVGPathElement2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGPathElement2.paintable.dashArray = new float[2] { 1f, 24f };
								sVGPathElement2.IsClosedShape = false;
								continue;
							}
							// Any other entry is read as a nested group, and its child 0 is
							// styled when it is a path.
							SVGElement sVGElement3 = sVGElement2.elementList[j] as SVGElement;
							if (sVGElement3?.elementList[0] is SVGPathElement sVGPathElement3)
							{
								sVGPathElement3.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGPathElement3.paintable.dashArray = new float[2] { 1f, 24f };
								sVGPathElement3.IsClosedShape = false;
							}
						}
					}
					// Starts at 1 because root child 0 was handled by the group walk above. Only
					// direct path children are changed here.
					for (int l = 1; l < sVGAssetNew.Document.rootElement.elementList.Count; l++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[l] is SVGPathElement sVGPathElement4)
						{
							sVGPathElement4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							sVGPathElement4.paintable.dashArray = new float[2] { 1f, 24f };
							sVGPathElement4.IsClosedShape = false;
						}
					}
				}
				else if (sVGAssetNew.Document.rootElement.elementList.Count == 2)
				{
					for (int m = 0; m < sVGAssetNew.Document.rootElement.elementList.Count; m++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGPathElement sVGPathElement5)
						{
							sVGPathElement5.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							sVGPathElement5.paintable.dashArray = new float[2] { 1f, 30f };
							sVGPathElement5.IsClosedShape = false;
							continue;
						}
						SVGElement sVGElement4 = sVGAssetNew.Document.rootElement.elementList[m] as SVGElement;
						// A group here holds either a path directly or one more group, whose first
						// child is a rect or a path. Rects have no IsClosedShape, so only their
						// cap and dash are set.
						if (sVGElement4.elementList[0] is SVGPathElement sVGPathElement6)
						{
							sVGPathElement6.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							sVGPathElement6.paintable.dashArray = new float[2] { 1f, 30f };
							sVGPathElement6.IsClosedShape = false;
						}
						else
						{
							sVGElement4 = sVGElement4.elementList[0] as SVGElement;
							if (sVGElement4.elementList[0] is SVGRectElement sVGRectElement)
							{
								sVGRectElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGRectElement.paintable.dashArray = new float[2] { 1f, 30f };
							}
							else if (sVGElement4.elementList[0] is SVGPathElement sVGPathElement7)
							{
								sVGPathElement7.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGPathElement7.paintable.dashArray = new float[2] { 1f, 30f };
								sVGPathElement7.IsClosedShape = false;
							}
						}
					}
				}
				else
				{
					// Fallback for any other child count. Only root child 0 is inspected, whether
					// it is a path, a group or a polygon.
					if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPathElement sVGPathElement8)
					{
						sVGPathElement8.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
						sVGPathElement8.paintable.dashArray = new float[2] { 1f, 24f };
						sVGPathElement8.IsClosedShape = false;
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGElement sVGElement5)
					{
						if (sVGElement5.elementList.Count > 1)
						{
							for (int n = 0; n < sVGElement5.elementList.Count; n++)
							{
								// Each child of sVGElement5 is visited in turn and read as a
								// group whose child 0 is styled.
								SVGElement sVGElement11 = sVGElement5.elementList[n] as SVGElement;
								if (sVGElement11?.elementList[0] is SVGPathElement sVGPathElement9)
								{
									sVGPathElement9.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
									sVGPathElement9.paintable.dashArray = new float[2] { 1f, 24f };
								}
								else if (sVGElement11?.elementList[0] is SVGPolygonElement sVGPolygonElement)
								{
									sVGPolygonElement.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
									sVGPolygonElement.paintable.dashArray = new float[2] { 1f, 24f };
								}
							}
						}
						else
						{
							sVGElement5 = sVGElement5.elementList[0] as SVGElement;
							if (sVGElement5.elementList[0] is SVGPathElement sVGPathElement10)
							{
								sVGPathElement10.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGPathElement10.paintable.dashArray = new float[2] { 1f, 24f };
							}
							else if (sVGElement5.elementList[0] is SVGPolygonElement sVGPolygonElement2)
							{
								sVGPolygonElement2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGPolygonElement2.paintable.dashArray = new float[2] { 1f, 24f };
							}
							else if (sVGElement5.elementList[0] is SVGRectElement sVGRectElement2)
							{
								sVGRectElement2.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								sVGRectElement2.paintable.dashArray = new float[2] { 1f, 24f };
							}
						}
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPolygonElement sVGPolygonElement3)
					{
						sVGPolygonElement3.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
						sVGPolygonElement3.paintable.dashArray = new float[2] { 1f, 24f };
					}
				}
			}
			else
			{
				// Solid line: the same tree walks as the dashed branch, but with butt caps and no
				// dash array written.
				if (sVGAssetNew.Document.rootElement.elementList.Count == 9)
				{
					SVGElement sVGElement6 = sVGAssetNew.Document.rootElement.elementList[0] as SVGElement;
					for (int i = 0; i < sVGElement6.elementList.Count; i++)
					{
						if (sVGElement6.elementList[i] is SVGPathElement sVGPathElement11)
						{
							sVGPathElement11.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							sVGPathElement11.IsClosedShape = false;
							continue;
						}
						SVGElement sVGElement7 = sVGElement6.elementList[i] as SVGElement;
						for (int j = 0; j < sVGElement7.elementList.Count; j++)
						{
							SVGPathElement sVGPathElement12;
							if ((sVGPathElement12 = sVGElement7.elementList[j] as SVGPathElement) != null)
							{
								sVGPathElement12.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								sVGPathElement12.IsClosedShape = false;
								continue;
							}
							SVGElement sVGElement8 = sVGElement7.elementList[j] as SVGElement;
							if (sVGElement8?.elementList[0] is SVGPathElement sVGPathElement13)
							{
								sVGPathElement13.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								sVGPathElement13.IsClosedShape = false;
							}
						}
					}
					for (int l = 1; l < sVGAssetNew.Document.rootElement.elementList.Count; l++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[l] is SVGPathElement sVGPathElement14)
						{
							sVGPathElement14.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							sVGPathElement14.IsClosedShape = false;
						}
					}
				}
				else if (sVGAssetNew.Document.rootElement.elementList.Count == 2)
				{
					for (int m = 0; m < sVGAssetNew.Document.rootElement.elementList.Count; m++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGPathElement sVGPathElement15)
						{
							sVGPathElement15.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							sVGPathElement15.IsClosedShape = false;
							continue;
						}
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGElement sVGElement9)
						{
							if (sVGElement9.elementList[0] is SVGPathElement sVGPathElement16)
							{
								sVGPathElement16.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								sVGPathElement16.IsClosedShape = false;
							}
							else
							{
								sVGElement9 = sVGElement9.elementList[0] as SVGElement;
								if (sVGElement9.elementList[0] is SVGRectElement sVGRectElement3)
								{
									sVGRectElement3.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								}
								else if (sVGElement9.elementList[0] is SVGPathElement sVGPathElement17)
								{
									sVGPathElement17.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									sVGPathElement17.IsClosedShape = false;
								}
							}
						}
					}
				}
				else
				{
					if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPathElement sVGPathElement18)
					{
						sVGPathElement18.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
						// In the fallback layout, a lone root path is marked closed when the line
						// is solid, while the dashed branch leaves it open.
						sVGPathElement18.IsClosedShape = true;
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGElement sVGElement10)
					{
						if (sVGElement10.elementList.Count > 1)
						{
							for (int n = 0; n < sVGElement10.elementList.Count; n++)
							{
								// Each child of the group that is a group itself has its first
								// element given flat caps.
								if (sVGElement10.elementList[n] is SVGElement sVGChild)
								{
									if (sVGChild.elementList[0] is SVGPathElement sVGPathElement19)
									{
										sVGPathElement19.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
									else if (sVGChild.elementList[0] is SVGPolygonElement sVGPolygonElement4)
									{
										sVGPolygonElement4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
									else if (sVGChild.elementList[0] is SVGRectElement sVGRectElement4)
									{
										sVGRectElement4.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
								}
							}
						}
						else
						{
							sVGElement10 = sVGElement10.elementList[0] as SVGElement;
							if (sVGElement10.elementList[0] is SVGPathElement sVGPathElement20)
							{
								sVGPathElement20.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							}
							else if (sVGElement10.elementList[0] is SVGPolygonElement sVGPolygonElement5)
							{
								sVGPolygonElement5.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							}
						}
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPolygonElement sVGPolygonElement6)
					{
						sVGPolygonElement6.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
					}
				}
			}
			switch (NeedFlip)
			{
			case eTransfromType.eTransAxisX:
				// Flipping on X negates only the x scale. The size is divided by 100, so a 200 x
				// 50 rect gives a scale of (-2, 0.5).
				sVGAssetNew.Defaultscare = new Vector2((0f - rectTransform.sizeDelta.x) / 100f, rectTransform.sizeDelta.y / 100f);
				break;
			case eTransfromType.eTransAxisY:
				sVGAssetNew.Defaultscare = new Vector2(rectTransform.sizeDelta.x / 100f, (0f - rectTransform.sizeDelta.y) / 100f);
				break;
			case eTransfromType.eTransAxisXY:
				sVGAssetNew.Defaultscare = new Vector2((0f - rectTransform.sizeDelta.x) / 100f, (0f - rectTransform.sizeDelta.y) / 100f);
				break;
			default:
				sVGAssetNew.Defaultscare = new Vector2(rectTransform.sizeDelta.x / 100f, rectTransform.sizeDelta.y / 100f);
				break;
			}
			// The flip applies to this refresh only. Resetting it here means the next Fresh call
			// rescales unflipped unless NeedFlip is set again first.
			NeedFlip = eTransfromType.eTransNone;
			// OnUpdate is passed false when the manager supports fill textures and true when it
			// does not.
			if (Shape2DManager.Instance.SupportFillTexture)
			{
				sVGAssetNew.OnUpdate(false);
			}
			else
			{
				sVGAssetNew.OnUpdate(true);
			}
		}
	}
}
