/*
 * Builds an image item from its node and its graphic style. It reads the nd:e3d payload, then
 * colour mode, luminance, contrast and opacity from the style, then the image file, a clip shape
 * and transparent-colour settings. The image found in the binary resource folder is copied into
 * the parse output folder under a fresh name, and the item then points at the copy. Percent
 * strings from the style become fractions by stripping % and multiplying by 0.01.
 */
using System;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemImageParser : LOSlideItemParser
    {
        public LOSlideItemImageParser(Style style, SlideFileData fileData, int pageIndex, string loTempResDir,string loBinResDir, string parseResSaveDir, string loVersion):base(style, fileData, pageIndex,
            loTempResDir, loBinResDir, parseResSaveDir, loVersion)
        {
            
        }

        public void ParseSlideImageData(LOSlideItemData itemSlide, NodeElement itemNode)
        {
            // Ignores items that are not LOSlideImageData. Unlike the audio parser, an nd:e3d
            // payload does not end parsing here; the remaining fields are still filled.
            if (itemSlide is LOSlideImageData)
            {
                var imageItemSlide = (itemSlide as LOSlideImageData);
                var configAttr = "nd:e3d";
                if (itemNode.HasAttribute(configAttr))
                {
                    itemSlide.NdE3dStr = PPTParseUtils.DecodeBase64(itemNode.AttributeString(configAttr));
                }
                // The graphic style is looked up by the item's styleName, and every style-derived
                // field below comes from it.
                var mainStyle = _style.GetStyle(OfficeStyleType.GraphicStyle, itemSlide.styleName);
                StyleGraphic styleGraphic = mainStyle as StyleGraphic;
                if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawColorMode))
                {
                    float thresh = 0;
                    if(!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawThresh))
                        thresh = float.Parse(styleGraphic.GraphicProperties.DrawThresh.Replace("%", "")) * 0.01f;
                    imageItemSlide.colorMode = ParseImageColorMode(styleGraphic.GraphicProperties.DrawColorMode, thresh);
                }
                if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawLuminance))
                {
                    imageItemSlide.luminance = float.Parse(styleGraphic.GraphicProperties.DrawLuminance.Replace("%", "")) * 0.01f;
                }
                if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawContrast))
                {
                    imageItemSlide.contrast = float.Parse(styleGraphic.GraphicProperties.DrawContrast.Replace("%", "")) * 0.01f;
                }
                if (!string.IsNullOrEmpty(styleGraphic.GraphicProperties.DrawImageOpacity))
                {
                    // Opacity is stored inverted: a style value of 30% gives imageOpacity 0.7.
                    imageItemSlide.imageOpacity = 1 - float.Parse(styleGraphic.GraphicProperties.DrawImageOpacity.Replace("%", "")) * 0.01f;
                }
                // An OLE thumbnail item only gets the flag; no image path is read or copied.
                if (itemNode.HasAttribute("nd:olethumb"))
                {
                    imageItemSlide.isOleThumb = true;
                }
                else {
                    imageItemSlide.imagePath = LOSlideItemParseUtils.ParseImageRes(itemNode, _loBinResDir);
                    // Only a valid item is copied. GenerateImagePath gives a new GUID-based path
                    // on each call, so repeated parses never overwrite an earlier copy.
                    if (imageItemSlide.IsValid)
                    {
                        var parseImagePath = LOSlideItemParseUtils.GenerateImagePath(_fileData, _parseResSaveDir, "image", "png");
                        PPTParseUtils.CopyFile(imageItemSlide.imagePath, parseImagePath);
                        imageItemSlide.imagePath = parseImagePath;
                    }
                }
                
                //独有属性
                if (itemNode.IsValid())
                {
                    string picShapeAttr = "nd:picShape";
                    if (itemNode.HasAttribute(picShapeAttr))
                    {
                        var clipShape = itemNode.AttributeString(picShapeAttr);
                        // ClipInfo is copied out, changed and assigned back so that the new shape
                        // reaches the item.
                        var clipInfo = imageItemSlide.ClipInfo;
                        clipInfo.shapeClipType = clipShape;
                        imageItemSlide.ClipInfo = clipInfo;
                    }
                }
                imageItemSlide.transparentColors = LOSlideItemParseUtils.ParseNdBlipFillProperties(itemNode);
            }
        }
        
        /// <summary>
        /// Maps the style colour mode to ImageColorMode. mono needs the threshold to equal 0.25,
        /// 0.5 or 0.75 exactly; any other threshold logs an error and returns the default value, as
        /// does any unlisted mode.
        /// </summary>
        PriviZo.PPTParseRender.ImageColorMode ParseImageColorMode(string drawColorMode, float thresh = 0)
        {
            PriviZo.PPTParseRender.ImageColorMode imageColorMode = default(PriviZo.PPTParseRender.ImageColorMode);
            switch (drawColorMode)
            {
                case "greyscale":
                    imageColorMode = PriviZo.PPTParseRender.ImageColorMode.GreyScale;
                    break;
                case "mono":
                    if (thresh == 0.25f)
                    {
                        imageColorMode = PriviZo.PPTParseRender.ImageColorMode.Mono25;
                    }
                    else if (thresh == 0.5f)
                    {
                        imageColorMode = PriviZo.PPTParseRender.ImageColorMode.Mono50;
                    }
                    else if (thresh == 0.75f)
                    {
                        imageColorMode = PriviZo.PPTParseRender.ImageColorMode.Mono75;
                    }
                    else
                    {
                        PLog.LogError("## Uni Error ## Cls:LOSlideItemImageParser Func:ParseImageColorMode Info:thresh not exists");
                    }
                    break;
                case "standard":
                    imageColorMode = PriviZo.PPTParseRender.ImageColorMode.Standard;
                    break;
                case "watermark":
                    imageColorMode = PriviZo.PPTParseRender.ImageColorMode.WaterMark;
                    break;

            }
            return imageColorMode;
        }
    }
}
