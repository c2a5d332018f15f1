/*
 * Builds a renderer FillParam from a drawing page's fill properties. ReadFillParam dispatches on
 * DrawFill to one reader per fill kind; the solid, gradient and hatch readers seed a FillInfo,
 * overlay the Base64-decoded NdBgPr data through FillInfoParser and keep the matching block of
 * ToFillParam. The bitmap reader resolves the image through the Style and uses NdBgPr only when it
 * is present.
 */
using System;
using System.IO;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
	internal class ImageDataReader
	{
		private StyleDrawingPageProperties _drawingPageProp;
		private Style _style;
        private Rect titleRect;

		public ImageDataReader(StyleDrawingPageProperties drawingPageProp, Style style, Rect titleRect)
		{
			_drawingPageProp = drawingPageProp;
			_style = style;
            this.titleRect = titleRect;
        }

		/// <summary>
		/// Never throws: any exception is logged and the partly built FillParam is returned. A null
		/// property set, "none" or an unknown DrawFill value leaves fillType as None.
		/// </summary>
		public FillParam ReadFillParam()
		{
			FillParam fillParam = new FillParam();
			fillParam.fillType = FillType.None;
			// The try also covers the sub-readers: if one throws, fillType is already set to its
			// kind while that parameter block keeps its default value.
			try
			{
				if (_drawingPageProp != null)
				{
					// Matching is exact and case-sensitive, so "Solid" is handled like an unknown
					// value and leaves the fill as None.
					switch (_drawingPageProp.DrawFill)
					{
						case "none":
							break;
						case "solid":
							fillParam.fillType = FillType.Solid;
							fillParam.solidFillParam = ReadSolidImageData();
							break;
						case "gradient":
							fillParam.fillType = FillType.Gradient;
							fillParam.gradientFillParam = ReadGradientImageData();
							break;
						case "bitmap":
							fillParam.fillType = FillType.Texture;
							fillParam.textureFillParam = ReadBitmapImageData();
							break;
						case "hatch":
							fillParam.fillType = FillType.Hatch;
							fillParam.hatchFillParam = ReadHatchImageData();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				PLog.LogErrorFormat("## Uni Error ## Cls:ImageDataReader Func:Read Info:{0}", new object[]
				{
					ex
				});
			}
			return fillParam;
		}

		private SolidFillParam ReadSolidImageData()
		{
			FillInfo fillInfo = new FillInfo();
			fillInfo.colorInfo.BaseColor = PPTParseUtils.HexToColor(_drawingPageProp.DrawFillColor);
			FillInfoParser.Parse(ref fillInfo, PPTParseUtils.DecodeBase64(_drawingPageProp?.NdBgPr));
			return fillInfo.ToFillParam().solidFillParam;
		}

		private GradientFillParam ReadGradientImageData()
		{
			FillInfo fillInfo = new FillInfo();
            fillInfo.gradientInfo.titleRect = this.titleRect;
            // A null style or an unknown gradient name yields null, leaving the default gradient
            // info with only titleRect set.
            var gradient = _style?.GetGradientProperty(_drawingPageProp?.DrawFillGradientName);
			if (gradient != null)
			{
				fillInfo.gradientInfo = gradient.ToGradientInfo();
			}
            FillInfoParser.Parse(ref fillInfo, PPTParseUtils.DecodeBase64(_drawingPageProp?.NdBgPr));
			return fillInfo.ToFillParam().gradientFillParam;
		}

		private TextureFillParam ReadBitmapImageData()
		{
			TextureFillParam textureFillParam = new TextureFillParam();
			if (_drawingPageProp != null)
			{
				// The value from GetBackImageData is used as a file path; if it is empty or no
				// such file exists, the default TextureFillParam, with no image path, is returned.
				string backImageData = _style.GetBackImageData(_drawingPageProp.DrawFillImageName);
				if (!string.IsNullOrEmpty(backImageData) && File.Exists(backImageData))
				{
					// With NdBgPr present, its parsed texture block replaces textureFillParam
					// whole and StyleRepeat is ignored; imagePath is set after both branches, so
					// the resolved path wins over any path the parse produced.
					if(!string.IsNullOrEmpty(_drawingPageProp.NdBgPr))
					{
						FillInfo fillInfo = new FillInfo();
						FillInfoParser.Parse(ref fillInfo, PPTParseUtils.DecodeBase64(_drawingPageProp?.NdBgPr));
						textureFillParam = fillInfo.ToFillParam().textureFillParam;
					}
					else
					{
						switch (_drawingPageProp.StyleRepeat)
						{
							// Only "repeat" tiles the image; "stretch", "no-repeat" and any
							// unknown value all map to None (no repeat).
							case "no-repeat":
								textureFillParam.repeat = RepeatType.None;
								break;
							case "repeat":
								textureFillParam.repeat = RepeatType.Repeat;
								break;
							case "stretch":
								textureFillParam.repeat = RepeatType.None;
								break;
							default:
								textureFillParam.repeat = RepeatType.None;
								break;
						}
					}

					textureFillParam.imagePath = backImageData;
				}
			}

			return textureFillParam;
		}

		/// <summary>
		/// Nothing from the style seeds a hatch: every value comes from the decoded NdBgPr data.
		/// </summary>
		private HatchFillParam ReadHatchImageData()
		{
			FillInfo fillInfo = new FillInfo();
			FillInfoParser.Parse(ref fillInfo, PPTParseUtils.DecodeBase64(_drawingPageProp?.NdBgPr));
			return fillInfo.ToFillParam().hatchFillParam;
		}
	}
}
