/*
 * Static helpers shared by the item parsers. They resolve an item's image file, adjust rotation
 * for mirrored shapes, read a view box size, name output image files and decode transparent-colour
 * settings. None keeps state, and each returns a default (null, a zero vector or a default struct)
 * when its input is missing.
 */
using UnityEngine;
using System;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    internal static class LOSlideItemParseUtils
    {
        public static string ParseImageRes(NodeElement itemNode, string loBinResDir)
        {
            // Looks under the first draw:image child. A binary-data child supplies a name; if that
            // child itself has a child, its value replaces the result. Newlines are removed and
            // the text is appended to loBinResDir with no separator, so the directory must already
            // end in one. Returns null when nothing is found.
            string imagePath = null;
            if (itemNode.IsValid())
            {
                NodeElement drawImageNode = itemNode.FirstNode("draw:image");
                if (drawImageNode.IsValid())
                {
                    NodeElement drawImageChildNode = drawImageNode.FirstNode();
                    if (drawImageChildNode.IsValid())
                    {
                        //Media file名字
                        if (drawImageChildNode.GetName() == "office:binary-data")
                        {
                            imagePath = loBinResDir + drawImageChildNode.GetValue().Replace("\n", null);
                        }
                        drawImageChildNode = drawImageChildNode.FirstNode();
                        if (drawImageChildNode.IsValid())
                        {
                            //文件链接路径
                            imagePath = loBinResDir + drawImageChildNode.GetValue().Replace("\n", null);
                        }
                    }
                }
            }
            return imagePath;
        }

        public static void ParseItemRotation(MirrorInfo mirrorInfo, LOSlideItemData itemSlide)
        {
            // Applies only when exactly one mirror flag is set and the item is not an image. The
            // rotation is negated and the rect is shifted using the new angle: rotation 30 becomes
            // -30, whose sine is -0.5, so with width 100 and height 40, y drops by 50 and x grows
            // by 20.
            if (mirrorInfo.horizontal != mirrorInfo.vertical && !(itemSlide is LOSlideImageData))
            {
                itemSlide.rotation = -itemSlide.rotation;
                itemSlide.rect.y += itemSlide.rect.width * Mathf.Sin((itemSlide.rotation / 180) * Mathf.PI);
                itemSlide.rect.x -= itemSlide.rect.height * Mathf.Sin((itemSlide.rotation / 180) * Mathf.PI);
            }
        }
        /// <summary>
        /// 视图
        /// </summary>
        /// <param name="viewbox"></param>
        /// <returns></returns>
        public static Vector2 ParseViewbox(string viewbox, int _pageIndex)
        {
            // Returns the width and height parts of the view box and ignores the origin parts. An
            // empty string or fewer than four space-separated parts give Vector2.zero, and a part
            // that fails to parse stays 0.
            Vector2 vector = Vector2.zero;
            try
            {
                //viewbox:0 0 72000 44714
                if (!string.IsNullOrEmpty(viewbox))
                {
                    float viewboxX = 0;
                    float viewboxY = 0;
                    string[] viewboxStrs = viewbox.Split(' ');
                    if (viewboxStrs != null && viewboxStrs.Length > 3)
                    {
                        float.TryParse(viewboxStrs[2], out viewboxX);
                        float.TryParse(viewboxStrs[3], out viewboxY);
                        vector.x = viewboxX;
                        vector.y = viewboxY;
                    }
                }
            }
            catch (Exception ex)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:LOSlideItemParseUtils Func:ParseViewbox PageIndex:{0} Val:{1} Info:{2}", _pageIndex, viewbox, ex);
            }
            return vector;
        }
        public static string GenerateImagePath(SlideFileData fileData, string parseResSaveDir, string key, string extension = "png")
        {
            string path = null;
            if (fileData != null)
            {
                // The path is parseResSaveDir, then the trimmed file name as a folder, then
                // key_GUID.extension, joined with backslashes; it is null when fileData is null.
                path = $"{parseResSaveDir}\\{fileData.fileName.Trim()}\\{key}_{Guid.NewGuid()}.{extension}";
            }
            return path;
        }

        public static TransparentColors ParseNdBlipFillProperties(NodeElement itemNode)
        {
            TransparentColors transparentColors = default(TransparentColors);

            if (itemNode.IsValid() && itemNode.HasAttribute("nd:blipFill"))
            {
                // Decodes nd:blipFill from Base64 and parses it as XML, following a:blip and
                // a:clrChange, then a:clrFrom and a:clrTo, each through an a:srgbClr child.
                string ndBlipFillPropertiesDecodeText = PPTParseUtils.DecodeBase64(itemNode.AttributeString("nd:blipFill"));
                // The using block disposes the parser even if loading throws.
                using (RapidXmlParser xmlParser = new RapidXmlParser())
                {
                    xmlParser.Load(ndBlipFillPropertiesDecodeText);
                    NodeElement blipFillPropertyNode = xmlParser.FirstNode();
                    if (blipFillPropertyNode.IsValid())
                    {
                        NodeElement blipNode = blipFillPropertyNode.FirstNode("a:blip");
                        // a:blip
                        if (blipNode.IsValid())
                        {
                            NodeElement clrChangeNode = blipNode.FirstNode("a:clrChange");
                            if (clrChangeNode.IsValid())
                            {
                                NodeElement clrFromNode = clrChangeNode.FirstNode("a:clrFrom");
                                if (clrFromNode.IsValid())
                                {
                                    NodeElement srgbClrNode = clrFromNode.FirstNode("a:srgbClr");
                                    if (srgbClrNode.IsValid())
                                    {
                                        transparentColors.colorFrom = PPTParseUtils.HexToColor(srgbClrNode.AttributeString("val"));
                                    }
                                }
                                NodeElement clrToNode = clrChangeNode.FirstNode("a:clrTo");
                                if (clrToNode.IsValid())
                                {
                                    NodeElement srgbClrNode = clrToNode.FirstNode("a:srgbClr");
                                    if (srgbClrNode.IsValid())
                                    {
                                        transparentColors.colorTo = PPTParseUtils.HexToColor(srgbClrNode.AttributeString("val"));
                                        NodeElement alphaNode = srgbClrNode.FirstNode("a:alpha");
                                        // isSet becomes true only when the target colour has an
                                        // a:alpha child, so the colours may be filled while isSet
                                        // stays false.
                                        if (alphaNode.IsValid())
                                        {
                                            transparentColors.alpha = alphaNode.AttributeFloat("val");
                                            transparentColors.isSet = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return transparentColors;
        }
    }
}
