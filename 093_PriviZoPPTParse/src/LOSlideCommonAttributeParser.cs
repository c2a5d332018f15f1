/*
 * Copies the attributes that every slide item has from an XML node onto LOSlideItemData:
 * identifiers, style names, visibility, size, position, rotation and skew. Lengths given in
 * centimetres are converted to pixels with UnitConverter.CentimeterToPixel, using 72 as its second
 * argument. Attributes are applied in document order, so a later attribute overwrites what an
 * earlier one set. Any parse exception ends the walk and is logged with the page index; fields set
 * before it remain, and later attributes are not read.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System;
using System.Globalization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    internal class LOSlideCommonAttributeParser
    {
        /// <summary>
        /// Used only in the error log.
        /// </summary>
        private int _pageIndex;

        public LOSlideCommonAttributeParser(int pageIndex)
        {
            _pageIndex = pageIndex;
        }

        /// <summary>
        /// 解析Item 公共的属性
        /// </summary>
        public void ParseItemCommonAttribute(NodeElement itemNode, LOSlideItemData itemSlide)
        {
            // A fresh rect keeps values from an earlier call out; size and position not present in
            // the node stay at their defaults.
            itemSlide.rect = new SlideRect();
            try
            {
                NodeAttribute attribute;
                // Walks the attributes until NextAttribute returns one that is not valid.
                for (attribute = itemNode.FirstAttribute(); attribute.IsValid(); attribute = attribute.NextAttribute())
                {
                    var name = attribute.GetName();
                    switch (name)
                    {
                        case "nd:id":
                            itemSlide.uniqueId = attribute.GetValue();
                            break;
                        case "draw:name":
                            itemSlide.drawName = attribute.GetValue();
                            break;
                        case "draw:style-name":
                            itemSlide.styleName = attribute.GetValue();
                            break;
                        case "presentation:style-name":
                            itemSlide.presentationStyleName = attribute.GetValue();
                            break;
                        case "draw:text-style-name":
                            itemSlide.textStyleName = attribute.GetValue();
                            break;
                        case "drawooo:display":
                            var str = attribute.GetValue();
                            // Exactly "printer" or "none" (case-sensitive) hide the item; any
                            // other value makes it visible.
                            itemSlide.display = !("printer".Equals(attribute.GetValue(),
                                                      StringComparison.Ordinal) ||
                                                  "none".Equals(str, StringComparison.Ordinal));
                            break;
                        case "draw:id":
                            itemSlide.drawId = attribute.GetValue();
                            break;
                        case "xml:id":
                            itemSlide.xmlId = attribute.GetValue();
                            break;
                        case "presentation:class":
                            itemSlide.presentationClass = attribute.GetValue();
                            break;
                        case "draw:layer":
                            itemSlide.drawLayer = attribute.GetValue();
                            break;
                        case "svg:width":
                            // For example, "2.54cm" becomes "2.54", is parsed with the invariant
                            // culture and then converted. A value in another unit, such as "1in",
                            // throws in float.Parse and is caught below.
                            itemSlide.rect.width =
                                UnitConverter.CentimeterToPixel(float.Parse(attribute.GetValue().Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                            break;
                        case "svg:height":
                            itemSlide.rect.height =
                                UnitConverter.CentimeterToPixel(float.Parse(attribute.GetValue().Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                            break;
                        case "svg:x":
                            itemSlide.rect.x =
                                UnitConverter.CentimeterToPixel(float.Parse(attribute.GetValue().Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                            break;
                        case "svg:y":
                            itemSlide.rect.y =
                                UnitConverter.CentimeterToPixel(float.Parse(attribute.GetValue().Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                            break;
                        // Translate offsets here overwrite svg:x and svg:y set earlier, and an
                        // svg:x or svg:y that comes later overwrites them in turn.
                        case "draw:transform":
                            {
                                var transformValue = attribute.GetValue();
                                // If "rotate" is absent, matching starts at "translate" and its
                                // group is read as the offsets; with neither, nothing is matched.
                                var rotateIndex = transformValue.IndexOf("rotate");
                                var groupOffset = rotateIndex < 0 ? 1 : 0;
                                var startIndex = rotateIndex < 0 ? transformValue.IndexOf("translate") : rotateIndex;
                                // For example, "rotate (0.5236) translate (2cm 3cm)" yields
                                // "(0.5236)" as group 0 and "(2cm 3cm)" as group 1; "translate
                                // (2cm 3cm)" alone yields one group, which groupOffset shifts to
                                // 1.
                                var collection = Regex.Matches(
                                    startIndex < 0 ? string.Empty : transformValue.Substring(startIndex), "(\\([^\\)]+\\))");
                                for (int i = 0; i < collection.Count; i++)
                                {
                                    // Strips the surrounding parentheses.
                                    var value = collection[i].Value.Substring(1, collection[i].Value.Length - 2);
                                    // 57.29578 is 180/π, so 0.5236 radians gives about 30 degrees.
                                    if (i + groupOffset == 0)
                                    {
                                        //角度, 弧度转化为角度
                                        itemSlide.rotation = (57.29578f * float.Parse(value, CultureInfo.InvariantCulture));
                                    }
                                    else if (i + groupOffset == 1)
                                    {
                                        // Expects "x y" separated by one space; an extra space
                                        // gives an empty part that float.Parse rejects, and a
                                        // missing y throws on values[1], both caught below.
                                        var values = value.Split(' ');
                                        itemSlide.rect.x = UnitConverter.CentimeterToPixel(
                                            float.Parse(values[0].Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                                        itemSlide.rect.y = UnitConverter.CentimeterToPixel(
                                            float.Parse(values[1].Replace("cm", ""), CultureInfo.InvariantCulture), 72f);
                                    }
                                }

                                // Skew is read only when the transform begins with skewX. The
                                // rotate/translate pass above has already run on the same string.
                                if (transformValue.StartsWith("skewX"))
                                {
                                    collection = Regex.Matches(
                                        transformValue.Substring(transformValue.IndexOf("skewX")), "(\\([^\\)]+\\))");
                                    for (int i = 0; i < collection.Count; i++)
                                    {
                                        var value = collection[i].Value.Substring(1, collection[i].Value.Length - 2);
                                        if (i == 0)
                                        {
                                            // Only the first group after skewX is used, and it is
                                            // stored as parsed, with no conversion.
                                            itemSlide.skewX = float.Parse(value, CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The method then returns normally, so callers receive a partly filled item rather
                // than an exception.
                PLog.LogError(
                    $"## 3DPPT LOParse Log ## 第 {_pageIndex} 页解析 {itemSlide.GetType()} 类型 {itemSlide.drawName} 样式SlideItem位置大小旋转 数据异常");
                PLog.LogError($"## 3DPPT LOParse Log ##  Exception : {e}");
            }
        }
    }
}
