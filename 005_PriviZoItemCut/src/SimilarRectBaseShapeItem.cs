/*
 * Fresh pushes the current shape settings into the SVG asset and re-renders it. It first refreshes
 * Property and hands the asset to the fill and line-style sub-properties. It then restyles stroke
 * caps, and for the fixed-dash style also dash patterns and closure, on elements found by the
 * shape of the SVG tree: the root's element count (9, 2 or any other) selects which nodes are
 * walked. Next it sets a scale from the RectTransform size, mirrored on any axis requested through
 * NeedFlip. Finally it clears that request and asks the asset to redraw.
 */
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Document;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;
namespace PriviZo.ItemCut
{
	/// <summary>
	/// SvgAssets and Property are assigned from outside and must both be set before Fresh runs.
	/// Fresh also casts SvgAssets to SVGAssetNew to reach its document tree.
	/// </summary>
	public class SimilarRectBaseShapeItem : IItemShape, IVertexEdit
	{
		/// <summary>
		/// A one-shot mirror request. Fresh reads it once when it sets the scale, then resets it to
		/// eTransNone.
		/// </summary>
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

		/// <summary>
		/// The steps run in a set order: property refresh, styling, scale, and OnUpdate last, so
		/// the redraw sees every change made here.
		/// </summary>
		public void Fresh()
		{
			SVGAssetNew sVGAssetNew = SvgAssets as SVGAssetNew;
			Property.OnUpdateProperty();
			Property.FillProperty.SvgAsset = SvgAssets;
			Property.LineStyleProperty.SvgAsset = SvgAssets;
			// sizeDelta of this RectTransform gives the scale below. When it is missing the method
			// returns before any styling, though Property has already been refreshed and the asset
			// handed to its fill and line-style properties.
			RectTransform rectTransform = SvgAssets.SvgComponent.gameObject.GetComponent<RectTransform>();
			if (rectTransform == null)
			{
				Debug.LogError("Isvg Render is null");
                return;
			}
			// In fixed-dash mode, touched elements get round caps and a dash array, and paths are
			// set open. Every other style takes the else branch further down, which only sets flat
			// caps.
			if (Property.LineStyleProperty.LineData.DashedType == DashedLineType.fixdash)
			{
				// With 9 root entries, entry 0 is a group walked up to three levels deep. Entries
				// 1 to 8 are styled only when they are paths.
				if (sVGAssetNew.Document.rootElement.elementList.Count == 9)
				{
					SVGElement firstGroup = sVGAssetNew.Document.rootElement.elementList[0] as SVGElement;
					// Each child of the first group is either a path styled directly or is read as
					// a group of paths and nested groups.
					for (int i = 0; i < firstGroup.elementList.Count; i++)
					{
						if (firstGroup.elementList[i] is SVGPathElement childPath)
						{
							childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							// The array is a 1-unit dash followed by a 24-unit gap. Round caps add
							// half the stroke width to each end of a dash, so each short dash
							// shows as a dot, with one dot every 25 units along the stroke.
							childPath.paintable.dashArray = new float[2] { 1f, 24f };
							childPath.IsClosedShape = false;
							continue;
						}
						SVGElement childGroup = firstGroup.elementList[i] as SVGElement;
						for (int j = 0; j < childGroup.elementList.Count; j++)
						{
							SVGPathElement grandchildPath;
							if ((grandchildPath = childGroup.elementList[j] as SVGPathElement) != null)
							{
								grandchildPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								grandchildPath.paintable.dashArray = new float[2] { 1f, 24f };
								grandchildPath.IsClosedShape = false;
								continue;
							}
							// Any other entry is read as a nested group, and its child 0 is
							// styled when it is a path.
							SVGElement grandchildGroup = childGroup.elementList[j] as SVGElement;
							if (grandchildGroup?.elementList[0] is SVGPathElement nestedPath)
							{
								nestedPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								nestedPath.paintable.dashArray = new float[2] { 1f, 24f };
								nestedPath.IsClosedShape = false;
							}
						}
					}
					// The loop starts at 1 because entry 0 was handled by the group walk above.
					for (int l = 1; l < sVGAssetNew.Document.rootElement.elementList.Count; l++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[l] is SVGPathElement rootPath)
						{
							rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							rootPath.paintable.dashArray = new float[2] { 1f, 24f };
							rootPath.IsClosedShape = false;
						}
					}
				}
				else if (sVGAssetNew.Document.rootElement.elementList.Count == 2)
				{
					for (int m = 0; m < sVGAssetNew.Document.rootElement.elementList.Count; m++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGPathElement rootPath)
						{
							rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							rootPath.paintable.dashArray = new float[2] { 1f, 30f };
							rootPath.IsClosedShape = false;
							continue;
						}
						// A non-path entry is read as a group. When its child 0 is not a path,
						// that child is read as a group too, and its own child 0 is styled when it
						// is a rect or a path.
						SVGElement rootGroup = sVGAssetNew.Document.rootElement.elementList[m] as SVGElement;
						if (rootGroup.elementList[0] is SVGPathElement childPath)
						{
							childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
							childPath.paintable.dashArray = new float[2] { 1f, 30f };
							childPath.IsClosedShape = false;
						}
						else
						{
							// rootGroup is reused to step one level down, to its first child.
							rootGroup = rootGroup.elementList[0] as SVGElement;
							if (rootGroup.elementList[0] is SVGRectElement innerRect)
							{
								innerRect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								innerRect.paintable.dashArray = new float[2] { 1f, 30f };
							}
							else if (rootGroup.elementList[0] is SVGPathElement innerPath)
							{
								innerPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								innerPath.paintable.dashArray = new float[2] { 1f, 30f };
								innerPath.IsClosedShape = false;
							}
						}
					}
				}
				else
				{
					if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPathElement rootPath)
					{
						rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
						rootPath.paintable.dashArray = new float[2] { 1f, 24f };
						rootPath.IsClosedShape = false;
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGElement rootGroup)
					{
						// A group with several children has each child read as a group whose child
						// 0 is styled. With exactly one child, the walk descends one level and
						// styles that inner group's child 0.
						if (rootGroup.elementList.Count > 1)
						{
							for (int n = 0; n < rootGroup.elementList.Count; n++)
							{
								// Each child of rootGroup is visited in turn and read as a
								// group whose child 0 is styled.
								SVGElement childGroup = rootGroup.elementList[n] as SVGElement;
								// The null-conditional skips children that are not groups. Paths
								// and polygons get a dash array, but IsClosedShape is not changed
								// here.
								if (childGroup?.elementList[0] is SVGPathElement childPath)
								{
									childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
									childPath.paintable.dashArray = new float[2] { 1f, 24f };
								}
								else if (childGroup?.elementList[0] is SVGPolygonElement childPolygon)
								{
									childPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
									childPolygon.paintable.dashArray = new float[2] { 1f, 24f };
								}
							}
						}
						else
						{
							rootGroup = rootGroup.elementList[0] as SVGElement;
							if (rootGroup.elementList[0] is SVGPathElement innerPath)
							{
								innerPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								innerPath.paintable.dashArray = new float[2] { 1f, 24f };
							}
							else if (rootGroup.elementList[0] is SVGPolygonElement innerPolygon)
							{
								innerPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								innerPolygon.paintable.dashArray = new float[2] { 1f, 24f };
							}
							else if (rootGroup.elementList[0] is SVGRectElement innerRect)
							{
								innerRect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
								innerRect.paintable.dashArray = new float[2] { 1f, 24f };
							}
						}
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPolygonElement rootPolygon)
					{
						rootPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
						rootPolygon.paintable.dashArray = new float[2] { 1f, 24f };
					}
				}
			}
			else
			{
				if (sVGAssetNew.Document.rootElement.elementList.Count == 9)
				{
					SVGElement firstGroup = sVGAssetNew.Document.rootElement.elementList[0] as SVGElement;
					for (int i = 0; i < firstGroup.elementList.Count; i++)
					{
						if (firstGroup.elementList[i] is SVGPathElement childPath)
						{
							childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							childPath.IsClosedShape = false;
							continue;
						}
						SVGElement childGroup = firstGroup.elementList[i] as SVGElement;
						for (int j = 0; j < childGroup.elementList.Count; j++)
						{
							SVGPathElement grandchildPath;
							if ((grandchildPath = childGroup.elementList[j] as SVGPathElement) != null)
							{
								grandchildPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								grandchildPath.IsClosedShape = false;
								continue;
							}
							SVGElement grandchildGroup = childGroup.elementList[j] as SVGElement;
							if (grandchildGroup?.elementList[0] is SVGPathElement nestedPath)
							{
								nestedPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								nestedPath.IsClosedShape = false;
							}
						}
					}
					// Entry 0 was covered by the walk above, so only entries 1 to 8 are checked
					// here.
					for (int l = 1; l < sVGAssetNew.Document.rootElement.elementList.Count; l++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[l] is SVGPathElement rootPath)
						{
							rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							rootPath.IsClosedShape = false;
						}
					}
				}
				else if (sVGAssetNew.Document.rootElement.elementList.Count == 2)
				{
					for (int m = 0; m < sVGAssetNew.Document.rootElement.elementList.Count; m++)
					{
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGPathElement rootPath)
						{
							rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							rootPath.IsClosedShape = false;
							continue;
						}
						// This branch uses a type test rather than a cast, so an entry that is
						// neither a path nor a group is skipped.
						if (sVGAssetNew.Document.rootElement.elementList[m] is SVGElement rootGroup)
						{
							if (rootGroup.elementList[0] is SVGPathElement childPath)
							{
								childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								childPath.IsClosedShape = false;
							}
							else
							{
								rootGroup = rootGroup.elementList[0] as SVGElement;
								if (rootGroup.elementList[0] is SVGRectElement innerRect)
								{
									innerRect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
								}
								else if (rootGroup.elementList[0] is SVGPathElement innerPath)
								{
									innerPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									innerPath.IsClosedShape = false;
								}
							}
						}
					}
				}
				else
				{
					if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPathElement rootPath)
					{
						rootPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
						// This is the only place the method sets a path closed. A lone root path
						// in solid style is closed, while the fixed-dash branch leaves the same
						// path open.
						rootPath.IsClosedShape = true;
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGElement rootGroup)
					{
						if (rootGroup.elementList.Count > 1)
						{
							for (int n = 0; n < rootGroup.elementList.Count; n++)
							{
								// Each child of the group that is a group itself has its first
								// element given flat caps.
								if (rootGroup.elementList[n] is SVGElement sVGChild)
								{
									if (sVGChild.elementList[0] is SVGPathElement childPath)
									{
										childPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
									else if (sVGChild.elementList[0] is SVGPolygonElement childPolygon)
									{
										childPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
									else if (sVGChild.elementList[0] is SVGRectElement childRect)
									{
										childRect.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
									}
								}
							}
						}
						else
						{
							rootGroup = rootGroup.elementList[0] as SVGElement;
							if (rootGroup.elementList[0] is SVGPathElement innerPath)
							{
								innerPath.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							}
							else if (rootGroup.elementList[0] is SVGPolygonElement innerPolygon)
							{
								innerPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
							}
						}
					}
					else if (sVGAssetNew.Document.rootElement.elementList[0] is SVGPolygonElement rootPolygon)
					{
						rootPolygon.paintable.strokeLineCap = SVGStrokeLineCapMethod.Butt;
					}
				}
			}
			// The scale is sizeDelta divided by 100 on each axis, negated on the axes named by
			// NeedFlip. For example, a 200 by 50 rect with eTransAxisY gives (2, -0.5), and with
			// no flip it gives (2, 0.5).
			switch (NeedFlip)
			{
			case eTransfromType.eTransAxisX:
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
			// The flip is cleared once the scale is set, so the next call mirrors again only if a
			// new request arrives first.
			NeedFlip = eTransfromType.eTransNone;
			// OnUpdate receives false when Shape2DManager reports fill-texture support, and true
			// otherwise.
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
