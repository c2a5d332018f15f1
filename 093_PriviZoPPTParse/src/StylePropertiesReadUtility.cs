/*
 * Fills the parser's style property objects from XML nodes and lays one style's values over
 * another's. Every NodeElement reader returns at once when its node is invalid. Most of them walk
 * the node's attributes and copy the raw string of each name they know into the matching property,
 * ignoring every other name. The merge overloads and the reflective ReadProperties write into
 * their first argument each value of the second argument that is not null, so the first object
 * ends up as the second laid over the first. StyleDeepCopy builds an independent copy through
 * reflection, so a caller can keep a style unchanged and merge into the copy instead. All members
 * are static and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using UnityEngine;
using PriviZo.PPTParse;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// 数据赋值操作类
    /// </summary>
    public class StylePropertiesReadUtility
    {
        /// <summary>
        /// 深拷贝实现
        /// </summary>
        public static T StyleDeepCopy<T>(T obj)
        {
            // Strings and value types are returned as they are, since strings are immutable and
            // value types are already copied on assignment. A null argument is returned as null.
            if (obj == null) return obj;
            if (obj is string || obj.GetType().IsValueType) return obj;
            // Arrays have no parameterless constructor, so they are cloned and each element is
            // copied recursively. This also covers the backing arrays of lists.
            if (obj is Array && ((Array)(object)obj).Rank == 1)
            {
                // Only one-dimensional arrays take this path; an array of any other rank goes on
                // to Activator.CreateInstance below.
                Array array = (Array)(object)obj;
                // Clone gives a shallow array of the same length and runtime element type, so a
                // string[] passed as object is still a string[]; the loop then replaces each slot
                // with its own copy.
                Array copy = (Array)array.Clone();
                // GetValue boxes value-type elements and the recursive call hands them back
                // unchanged, so only reference-type elements get new instances. For example, an
                // array of two style objects ends up holding two fresh objects, while an int[]
                // ends up with equal numbers in a separate array.
                for (int i = 0; i < copy.Length; i++) copy.SetValue(StyleDeepCopy(array.GetValue(i)), i);
                return (T)(object)copy;
            }

            // The runtime type, not T, is created, so a derived style passed as its base type is
            // copied as the derived type. This call is outside the try below, so a type with no
            // public parameterless constructor makes the whole copy throw instead of being
            // skipped.
            object retval = Activator.CreateInstance(obj.GetType());
            // Non-public fields are included, so the hidden backing fields of auto-properties are
            // copied as well, which is how property values reach the new object.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            foreach (FieldInfo field in fields)
            {
                // Each field value is copied recursively, so nested style objects get their own
                // instances. A null field is copied as null. Any failure in one field is swallowed
                // by the empty catch, and the loop moves on to the next field.
                try { field.SetValue(retval, StyleDeepCopy(field.GetValue(obj))); }
                catch { }
            }
            // The new object has the same runtime type as obj, so this cast succeeds whenever obj
            // was a T.
            return (T)retval;

        }

        /// <summary>
        /// 逐个对象的逐个属性赋值
        /// </summary>
        /// <param name="sourceProperties">souce properties instance</param>
        /// <param name="targetProperties">new properties instance</param>
        public static void ReadProperties<T>(T sourceProperties, T targetProperties)
        {
            // Properties are read from the runtime types, not from T, so a derived object
            // contributes its extra properties too.
            PropertyInfo[] targetPropertyInfos = targetProperties.GetType().GetProperties();
            PropertyInfo[] sourcePropertyInfos = sourceProperties.GetType().GetProperties();

            // Properties are paired by index i, not by name, so both objects must have the same
            // runtime type for index i to name the same property on each side.
            for (int i = 0; i < targetPropertyInfos.Length; i++)
            {
                // A reference-typed property with no value reads as null here. A value-type
                // property is boxed and is never null, so it is always copied, even when it holds
                // its default.
                object targetPropertyValue = targetPropertyInfos[i].GetValue(targetProperties, null);

                if (targetPropertyValue != null)
                {
                    // The value flows from targetProperties into sourceProperties. For example, if
                    // the target's color property holds "#ff0000" and the source's holds
                    // "#000000", the source ends up with "#ff0000"; if the target's is null, the
                    // source keeps "#000000". Every property that passes the null test must be
                    // writable on the receiving object.
                    sourcePropertyInfos[i].SetValue(sourceProperties, targetPropertyValue, null);
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取页面布局属性字段
        /// </summary>
        public static void ReadPageLayoutProperties(NodeElement xmlPageLayoutPropertiesNode, StylePageLayoutProperties pageLayoutProperties)
        {
            // An invalid node leaves every field of pageLayoutProperties as it was.
            if (!xmlPageLayoutPropertiesNode.IsValid())
                return;
            // The walk ends when NextAttribute returns an attribute that is not valid, so a node
            // with no attributes changes nothing.
            for (NodeAttribute attr = xmlPageLayoutPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                // Values are stored as raw strings with their units, such as "28cm", and no
                // parsing happens here. Names not listed fall through the switch and are skipped.
                switch (attrName)
                {
                    case "fo:page-width": 
                        // Once a listed attribute matches, pageLayoutProperties must not be null,
                        // or the assignment throws.
                        pageLayoutProperties.FoPageWidth = attr.GetValue();
                        // continue moves the for loop on to the next attribute.
                        continue;
                    case "fo:page-height": 
                        pageLayoutProperties.FoPageHeight = attr.GetValue();
                        continue;
                    case "style:print-orientation":
                        pageLayoutProperties.StyleOrientation = attr.GetValue();
                        continue;    
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取DrawingPage属性字段
        /// </summary>
        public static void ReadDrawingPageProperties(NodeElement xmlDrawingPagePropertiesNode, StyleDrawingPageProperties drawingPageProperties)
        {
            // An invalid node leaves drawingPageProperties untouched. Fields whose attributes are
            // absent also keep their values, so one object can collect values from several nodes
            // read in turn, with the last read winning for each attribute.
            if (!xmlDrawingPagePropertiesNode.IsValid())
                return;
            for (NodeAttribute attr = xmlDrawingPagePropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                switch (attrName)
                {
                    // The visibility flag is kept as the attribute's text, not converted to a
                    // bool.
                    case "presentation:background-objects-visible":
                        drawingPageProperties.BackgroundObjectsVisible = attr.GetValue();
                        continue;
                    case "draw:fill": 
                        drawingPageProperties.DrawFill = attr.GetValue();
                        continue;
                    case "draw:fill-color": 
                        drawingPageProperties.DrawFillColor = attr.GetValue();
                        continue;
                    case "draw:fill-image-name":
                        drawingPageProperties.DrawFillImageName = attr.GetValue();
                        continue;
                    case "draw:fill-gradient-name":
                        drawingPageProperties.DrawFillGradientName = attr.GetValue();
                        continue;
                    case "style:repeat":
                        drawingPageProperties.StyleRepeat = attr.GetValue();
                        continue;
                    case "presentation:display-header":
                        drawingPageProperties.DisplayHeader = attr.GetValue();
                        continue;
                    case "presentation:display-footer":
                        drawingPageProperties.DisplayFooter = attr.GetValue();
                        continue;
                    case "presentation:display-page-number":
                        drawingPageProperties.DisplayPageNumber = attr.GetValue();
                        continue;
                    // The value of "nd:bgPr" is copied as one opaque string and is not split or
                    // checked here.
                    case "nd:bgPr":
                        drawingPageProperties.NdBgPr = attr.GetValue();
                        continue;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取图形样式中属性字段
        /// </summary>
        /// <param name="sourceGraphic">被赋值的图形样式</param>
        /// <param name="targetGraphic">提供数据的样式</param>
        public static void ReadGraphicStyle(StyleGraphic sourceGraphic, StyleGraphic targetGraphic)
        {
            // The three groups are merged in turn, each independently of the others. Values come
            // from targetGraphic and are written into sourceGraphic's objects, so all six property
            // objects must exist or the merge throws.
            ReadGraphicProperties(sourceGraphic.GraphicProperties, targetGraphic.GraphicProperties);
            ReadParagraphProperties(sourceGraphic.ParagraphProperties, targetGraphic.ParagraphProperties);
            ReadTextProperties(sourceGraphic.TextProperties, targetGraphic.TextProperties);
        }
        /// <summary>
        /// Same merge as the overload above, but the values come from a StyleParagraph's three
        /// property groups and are laid over the graphic style's groups.
        /// </summary>
        public static void ReadGraphicStyle(StyleGraphic sourceGraphic, StyleParagraph targetGraphic)
        {
            ReadGraphicProperties(sourceGraphic.GraphicProperties, targetGraphic.GraphicProperties);
            ReadParagraphProperties(sourceGraphic.ParagraphProperties, targetGraphic.ParagraphProperties);
            ReadTextProperties(sourceGraphic.TextProperties, targetGraphic.TextProperties);
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取段落属性字段
        /// </summary>
        /// <param name="xmlParagraphPropertiesNode">段落样式属性结点</param>
        /// <param name="paragraphProperties">段落样式属性类</param>
        public static void ReadParagraphProperties(NodeElement xmlParagraphPropertiesNode, StyleParagraphProperties paragraphProperties)
        {
            // An invalid node returns before any field of paragraphProperties changes.
            if (!xmlParagraphPropertiesNode.IsValid())
                return;

            for (NodeAttribute attr = xmlParagraphPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                // Each matched value is copied as written in the XML, for example "0.5cm" for a
                // margin or "100%" for a line height.
                switch (attrName)
                {
                    case "fo:margin-left":
                        paragraphProperties.FoMarginLeft = attr.GetValue();
                        continue;
                    case "fo:margin-right":
                        paragraphProperties.FoMarginRight = attr.GetValue();
                        continue;
                    case "fo:margin-top":
                        paragraphProperties.FoMarginTop = attr.GetValue();
                        continue;
                    case "fo:margin-bottom":
                        paragraphProperties.FoMarginBottom = attr.GetValue();
                        continue;
                    case "fo:line-height":
                        paragraphProperties.FoLineHeight = attr.GetValue();
                        continue;
                    // This "style:" attribute is stored in the property named FoLineHeightAtLeast.
                    case "style:line-height-at-least":
                        paragraphProperties.FoLineHeightAtLeast = attr.GetValue();
                        continue;
                    case "fo:text-align":
                        paragraphProperties.FoTextAlign = attr.GetValue();
                        continue;
                    case "fo:text-indent":
                        paragraphProperties.FoTextIndent = attr.GetValue();
                        continue;
                    case "style:punctuation-wrap":
                        paragraphProperties.StylePunctuationWrap = attr.GetValue();
                        continue;
                    case "style:line-break":
                        paragraphProperties.StyleLineBreak = attr.GetValue();
                        continue;
                    // The writing mode is read here from XML, but it is not among the fields the
                    // object overload of ReadParagraphProperties merges.
                    case "style:writing-mode":
                        paragraphProperties.StyleWritingMode = attr.GetValue();
                        continue;
                }
            }
        }
        //--------------------------------------------------------------
        /// <summary>
        /// 读取制表符属性字段
        /// </summary>
        public static void ReadTabStopsProperties(NodeElement xmlParagraphPropertiesNode, List<StyleTabStopProperties> styleTabStopPropertiesList)
        {
            // The method returns without touching the list when the node is invalid or has no
            // "style:tab-stops" child.
            if (!xmlParagraphPropertiesNode.IsValid() || !xmlParagraphPropertiesNode.FirstNode("style:tab-stops").IsValid())
                return;
            // Only the first "style:tab-stops" child is read, and any later one is ignored.
            NodeElement xmlTabStopsNode = xmlParagraphPropertiesNode.FirstNode("style:tab-stops");
            // Children are visited in document order, so entries are appended to the list in the
            // order the tab stops appear.
            for (NodeElement childNode = xmlTabStopsNode.FirstNode(); childNode.IsValid(); childNode = childNode.NextSibling())
            {
                // Children with any other name are skipped.
                switch (childNode.GetName())
                {
                    case "style:tab-stop":
                        ReadTabStopProperties(childNode, styleTabStopPropertiesList);
                        break;
                }
            }
        }

        /// <summary>
        /// Each "style:position" attribute appends one new entry. A tab stop without that attribute
        /// adds nothing, and entries already in the list stay, so reading the same node twice lists
        /// its tab stops twice.
        /// </summary>
        private static void ReadTabStopProperties(NodeElement tabStopNode, List<StyleTabStopProperties> styleTabStopPropertiesList)
        {
            if (!tabStopNode.IsValid())
                return;
            for (NodeAttribute attr = tabStopNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                // A fresh entry is made for each match, so no two list items share an instance.
                StyleTabStopProperties styleTabStopProperties;
                String attrName = attr.GetName();
                switch (attrName)
                {
                    case "style:position":
                        styleTabStopProperties = new StyleTabStopProperties();
                        // The position stays a string with its unit, for example "2.54cm".
                        styleTabStopProperties.position = attr.GetValue();
                        styleTabStopPropertiesList.Add(styleTabStopProperties);
                        break;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取段落属性中属性字段
        /// </summary>
        public static void ReadParagraphProperties(StyleParagraphProperties sourcePropertie, StyleParagraphProperties targetProperties)
        {
            // Each field takes the target's value unless it is null, in which case the source
            // keeps its own. For example, a source FoMarginLeft of "0.3cm" stays when the target's
            // is null and becomes "1cm" when the target's is "1cm". An empty string is not null,
            // so it still replaces the source's value.
            sourcePropertie.FoMarginLeft = targetProperties.FoMarginLeft ?? sourcePropertie.FoMarginLeft;
            sourcePropertie.FoMarginRight = targetProperties.FoMarginRight ?? sourcePropertie.FoMarginRight;
            sourcePropertie.FoMarginTop = targetProperties.FoMarginTop ?? sourcePropertie.FoMarginTop;
            sourcePropertie.FoMarginBottom = targetProperties.FoMarginBottom ?? sourcePropertie.FoMarginBottom;
            sourcePropertie.FoLineHeight = targetProperties.FoLineHeight ?? sourcePropertie.FoLineHeight;
            sourcePropertie.FoLineHeightAtLeast = targetProperties.FoLineHeightAtLeast ?? sourcePropertie.FoLineHeightAtLeast;
            sourcePropertie.FoTextAlign = targetProperties.FoTextAlign ?? sourcePropertie.FoTextAlign;
            sourcePropertie.FoTextIndent = targetProperties.FoTextIndent ?? sourcePropertie.FoTextIndent;
            sourcePropertie.StylePunctuationWrap = targetProperties.StylePunctuationWrap ?? sourcePropertie.StylePunctuationWrap;
            sourcePropertie.StyleLineBreak = targetProperties.StyleLineBreak ?? sourcePropertie.StyleLineBreak;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取图形属性字段
        /// </summary>
        /// <param name="xmlGraphicPropertiesNode">图形样式属性结点</param>
        /// <param name="graphicProperties">图形样式属性类</param>
        public static void ReadGraphicProperties(NodeElement xmlGraphicPropertiesNode, StyleGraphicProperties graphicProperties)
        {
            // An invalid node leaves graphicProperties unchanged, and attributes not present leave
            // their fields as they were.
            if (!xmlGraphicPropertiesNode.IsValid())
                return;
            
            for (NodeAttribute attr = xmlGraphicPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                // All values are copied as raw strings with their units, such as "0.035cm" for a
                // stroke width.
                switch (attrName)
                {
                    case "draw:stroke":
                        graphicProperties.DrawStroke = attr.GetValue();
                        continue;
                    case "draw:stroke-dash":
                        graphicProperties.DrawStrokeDash = attr.GetValue();
                        continue;
                    case "svg:stroke-width":
                        graphicProperties.DrawStrokeWidth = attr.GetValue();
                        continue;
                    case "svg:stroke-color":
                        graphicProperties.DrawStrokeColor = attr.GetValue();
                        continue;
                    case "svg:stroke-opacity":
                        graphicProperties.DrawStrokeOpacity = attr.GetValue();
                        continue;
                    // Both the "svg:" and the "draw:" spelling of line join set the same property,
                    // so when a node has both, the one that comes later in the attribute walk
                    // wins.
                    case "svg:stroke-linejoin":
                    case "draw:stroke-linejoin":
                        graphicProperties.DrawStrokeJoin = attr.GetValue();
                        continue;
                    // Marker start and end names and their widths are stored separately, as four
                    // string fields.
                    case "draw:marker-start":
                        graphicProperties.DrawMarkerStart = attr.GetValue();
                        continue;
                    case "draw:marker-start-width":
                        graphicProperties.DrawMarkerStartWidth = attr.GetValue();
                        continue;
                    case "draw:marker-end":
                        graphicProperties.DrawMarkerEnd = attr.GetValue();
                        continue;
                    case "draw:marker-end-width":
                        graphicProperties.DrawMarkerEndWidth = attr.GetValue();
                        continue;
                    // Opacities keep their written form, such as "50%", and are not converted to
                    // numbers.
                    case "draw:opacity":
                        graphicProperties.DrawOpacity = attr.GetValue();
                        continue;
                    case "draw:image-opacity":
                        graphicProperties.DrawImageOpacity = attr.GetValue();
                        continue;
                    case "draw:fill":
                        graphicProperties.DrawFill = attr.GetValue();
                        continue;
                    case "draw:fill-color":
                        graphicProperties.DrawFillColor = attr.GetValue();
                        continue;
                    case "draw:fill-image-name":
                        graphicProperties.DrawFillImageName = attr.GetValue();
                        continue;
                    case "draw:fill-gradient-name":
                        graphicProperties.DrawFillGradientName = attr.GetValue();
                        continue;
                    case "style:repeat":
                        graphicProperties.StyleRepeat = attr.GetValue();
                        continue;
                    case "draw:textarea-vertical-align":
                        graphicProperties.DrawTextVerticalAlign = attr.GetValue();
                        continue;
                    case "draw:textarea-horizontal-align":
                        graphicProperties.DrawTextHorizontalAlign = attr.GetValue();
                        continue;
                    // The property name is used as declared, spelling included.
                    case "draw:auto-grow-height":
                        graphicProperties.DrawAutoGrowHeigth = attr.GetValue();
                        continue;
                    case "draw:auto-grow-width":
                        graphicProperties.DrawAutoGrowWidth = attr.GetValue();
                        continue;
                    case "draw:fit-to-size":
                        graphicProperties.DrawFitToSize = attr.GetValue();
                        continue;
                    case "fo:min-height":
                        graphicProperties.FoMinHeight = attr.GetValue();
                        continue;
                    case "fo:max-height":
                        graphicProperties.FoMaxHeight = attr.GetValue();
                        continue;
                    case "fo:min-width":
                        graphicProperties.FoMinWidth = attr.GetValue();
                        continue;
                    case "fo:max-width":
                        graphicProperties.FoMaxWidth = attr.GetValue();
                        continue;
                    case "fo:padding-top":
                        graphicProperties.FoPaddingTop = attr.GetValue();
                        continue;
                    case "fo:padding-bottom":
                        graphicProperties.FoPaddingBottom = attr.GetValue();
                        continue;
                    case "fo:padding-left":
                        graphicProperties.FoPaddingLeft = attr.GetValue();
                        continue;
                    case "fo:padding-right":
                        graphicProperties.FoPaddingRight = attr.GetValue();
                        continue;
                    case "fo:wrap-option":
                        graphicProperties.FoWrapOption = attr.GetValue();
                        continue;
                    case "draw:color-mode":
                        graphicProperties.DrawColorMode = attr.GetValue();
                        continue;
                    case "draw:thresh":
                        graphicProperties.DrawThresh = attr.GetValue();
                        continue;
                    case "draw:luminance":
                        graphicProperties.DrawLuminance = attr.GetValue();
                        continue;
                    case "draw:contrast":
                        graphicProperties.DrawContrast = attr.GetValue();
                        continue;
                    // The preset geometry name is kept as the attribute's text.
                    case "draw:prstgeom-prst":
                        graphicProperties.DrawPrstgeomPrst = attr.GetValue();
                        continue;
                    case "fo:clip":
                        graphicProperties.FoClip = attr.GetValue();
                        continue;
                    case "draw:shadow":
                        graphicProperties.DrawShadow = attr.GetValue();
                        continue;
                    case "draw:shadow-offset-x":
                        graphicProperties.DrawShadowOffsetX = attr.GetValue();
                        continue;
                    case "draw:shadow-offset-y":
                        graphicProperties.DrawShadowOffsetY = attr.GetValue();
                        continue;
                    case "draw:shadow-color":
                        graphicProperties.DrawShadowColor = attr.GetValue();
                        continue;
                    case "draw:shadow-opacity":
                        graphicProperties.DrawShadowOpacity = attr.GetValue();
                        continue;
                    case "style:mirror":
                        graphicProperties.StyleMirror = attr.GetValue();
                        continue;
                    // The value of "nd:spPr" is copied as one opaque string and is not split here.
                    case "nd:spPr":
                        graphicProperties.NdSpPr = attr.GetValue();
                        continue;
                    case "draw:textbody-vert":
                        graphicProperties.DrawTextbodyVert = attr.GetValue();
                        continue;
                    case "draw:softedge":
                        graphicProperties.DrawSoftedge = attr.GetValue();
                        continue;
                    case "draw:glow":
                        graphicProperties.DrawGlow = attr.GetValue();
                        continue;
                    case "draw:reflection-switch":
                        graphicProperties.DrawReflectionSwitch = attr.GetValue();
                        continue;
                    // The 3D and text-body scene values are each kept as one string per attribute.
                    case "draw:shape3d":
                        graphicProperties.DrawShape3d = attr.GetValue();
                        continue;
                    case "draw:shape3d-camera-prst":
                        graphicProperties.DrawShape3dCameraPrst = attr.GetValue();
                        continue;
                    case "draw:shape3d-sp3d":
                        graphicProperties.DrawShape3dSp3d = attr.GetValue();
                        continue;
                    case "draw:textbody-scene3d":
                        graphicProperties.DrawTextbodyScene3d = attr.GetValue();
                        continue;
                    case "draw:textbody-sp3d":
                        graphicProperties.DrawTextbodySp3d = attr.GetValue();
                        continue;
                    // This attribute name contains an underscore and must match it exactly.
                    case "draw:textbody-scene3d_prst":
                        graphicProperties.DrawTextbodyScene3dPrst = attr.GetValue();
                        continue;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取图形属性中属性字段
        /// </summary>
        public static void ReadGraphicProperties(StyleGraphicProperties sourcePropertie, StyleGraphicProperties targetProperties)
        {
            // Same merge rule as the paragraph overload: a non-null target value replaces the
            // source value, and a null one leaves it. For example, target DrawFill "solid" over
            // source DrawFill "none" gives "solid". The source object is changed in place and both
            // arguments must not be null.
            sourcePropertie.DrawStroke = targetProperties.DrawStroke ?? sourcePropertie.DrawStroke;
            sourcePropertie.DrawStrokeDash = targetProperties.DrawStrokeDash ?? sourcePropertie.DrawStrokeDash;
            sourcePropertie.DrawStrokeWidth = targetProperties.DrawStrokeWidth ?? sourcePropertie.DrawStrokeWidth;
            sourcePropertie.DrawStrokeColor = targetProperties.DrawStrokeColor ?? sourcePropertie.DrawStrokeColor;
            sourcePropertie.DrawStrokeOpacity = targetProperties.DrawStrokeOpacity ?? sourcePropertie.DrawStrokeOpacity;
            sourcePropertie.DrawStrokeJoin = targetProperties.DrawStrokeJoin ?? sourcePropertie.DrawStrokeJoin;
            sourcePropertie.DrawMarkerStart = targetProperties.DrawMarkerStart ?? sourcePropertie.DrawMarkerStart;
            sourcePropertie.DrawMarkerEnd = targetProperties.DrawMarkerEnd ?? sourcePropertie.DrawMarkerEnd;
            sourcePropertie.DrawOpacity = targetProperties.DrawOpacity ?? sourcePropertie.DrawOpacity;
            sourcePropertie.DrawImageOpacity = targetProperties.DrawImageOpacity ?? sourcePropertie.DrawImageOpacity;
            sourcePropertie.DrawFill = targetProperties.DrawFill ?? sourcePropertie.DrawFill;
            sourcePropertie.DrawFillColor = targetProperties.DrawFillColor ?? sourcePropertie.DrawFillColor;
            sourcePropertie.DrawFillImageName = targetProperties.DrawFillImageName ?? sourcePropertie.DrawFillImageName;
            sourcePropertie.DrawFillGradientName = targetProperties.DrawFillGradientName ?? sourcePropertie.DrawFillGradientName;
            sourcePropertie.StyleRepeat = targetProperties.StyleRepeat ?? sourcePropertie.StyleRepeat;
            sourcePropertie.DrawTextVerticalAlign = targetProperties.DrawTextVerticalAlign ?? sourcePropertie.DrawTextVerticalAlign;
            sourcePropertie.DrawTextHorizontalAlign = targetProperties.DrawTextHorizontalAlign ?? sourcePropertie.DrawTextHorizontalAlign;
            sourcePropertie.DrawAutoGrowHeigth = targetProperties.DrawAutoGrowHeigth ?? sourcePropertie.DrawAutoGrowHeigth;
            sourcePropertie.DrawAutoGrowWidth = targetProperties.DrawAutoGrowWidth ?? sourcePropertie.DrawAutoGrowWidth;
            sourcePropertie.DrawFitToSize = targetProperties.DrawFitToSize ?? sourcePropertie.DrawFitToSize;
            sourcePropertie.FoMinHeight = targetProperties.FoMinHeight ?? sourcePropertie.FoMinHeight;
            sourcePropertie.FoMaxHeight = targetProperties.FoMaxHeight ?? sourcePropertie.FoMaxHeight;
            sourcePropertie.FoMinWidth = targetProperties.FoMinWidth ?? sourcePropertie.FoMinWidth;
            sourcePropertie.FoMaxWidth = targetProperties.FoMaxWidth ?? sourcePropertie.FoMaxWidth;
            sourcePropertie.FoPaddingTop = targetProperties.FoPaddingTop ?? sourcePropertie.FoPaddingTop;
            sourcePropertie.FoPaddingBottom = targetProperties.FoPaddingBottom ?? sourcePropertie.FoPaddingBottom;
            sourcePropertie.FoPaddingLeft = targetProperties.FoPaddingLeft ?? sourcePropertie.FoPaddingLeft;
            sourcePropertie.FoPaddingRight = targetProperties.FoPaddingRight ?? sourcePropertie.FoPaddingRight;
            sourcePropertie.FoWrapOption = targetProperties.FoWrapOption ?? sourcePropertie.FoWrapOption;
            sourcePropertie.DrawColorMode = targetProperties.DrawColorMode ?? sourcePropertie.DrawColorMode;
            sourcePropertie.DrawThresh = targetProperties.DrawThresh ?? sourcePropertie.DrawThresh;
            sourcePropertie.DrawLuminance = targetProperties.DrawLuminance ?? sourcePropertie.DrawLuminance;
            sourcePropertie.DrawContrast = targetProperties.DrawContrast ?? sourcePropertie.DrawContrast;
            sourcePropertie.DrawPrstgeomPrst = targetProperties.DrawPrstgeomPrst ?? sourcePropertie.DrawPrstgeomPrst;
            sourcePropertie.FoClip = targetProperties.FoClip ?? sourcePropertie.FoClip;
            sourcePropertie.DrawShadow = targetProperties.DrawShadow ?? sourcePropertie.DrawShadow;
            sourcePropertie.DrawShadowOffsetX = targetProperties.DrawShadowOffsetX ?? sourcePropertie.DrawShadowOffsetX;
            sourcePropertie.DrawShadowOffsetY = targetProperties.DrawShadowOffsetY ?? sourcePropertie.DrawShadowOffsetY;
            sourcePropertie.DrawShadowColor = targetProperties.DrawShadowColor ?? sourcePropertie.DrawShadowColor;
            sourcePropertie.DrawShadowOpacity = targetProperties.DrawShadowOpacity ?? sourcePropertie.DrawShadowOpacity;
            sourcePropertie.StyleMirror = targetProperties.StyleMirror ?? sourcePropertie.StyleMirror;
            sourcePropertie.DrawTextbodyVert = targetProperties.DrawTextbodyVert ?? sourcePropertie.DrawTextbodyVert;
            sourcePropertie.DrawSoftedge = targetProperties.DrawSoftedge ?? sourcePropertie.DrawSoftedge;
            sourcePropertie.DrawGlow = targetProperties.DrawGlow ?? sourcePropertie.DrawGlow;
            sourcePropertie.DrawReflectionSwitch = targetProperties.DrawReflectionSwitch ?? sourcePropertie.DrawReflectionSwitch;
            sourcePropertie.DrawShape3d = targetProperties.DrawShape3d ?? sourcePropertie.DrawShape3d;
            sourcePropertie.DrawShape3dCameraPrst = targetProperties.DrawShape3dCameraPrst ?? sourcePropertie.DrawShape3dCameraPrst;
            sourcePropertie.DrawShape3dSp3d = targetProperties.DrawShape3dSp3d ?? sourcePropertie.DrawShape3dSp3d;
        }
        //--------------------------------------------------------------
        /// <summary>
        /// 读取文本属性字段
        /// </summary>
        /// <param name="xmlTextPropertiesNode">文本样式属性结点</param>
        /// <param name="textProperties">文本样式属性类</param>
        public static void ReadTextProperties(NodeElement xmlTextPropertiesNode, StyleTextProperties textProperties)
        {
            // An invalid node leaves textProperties unchanged, and fields whose attributes are
            // absent keep their values.
            if (!xmlTextPropertiesNode.IsValid())
                return;
            for (NodeAttribute attr = xmlTextPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                // Values stay strings, for example "18pt" for a size or "bold" for a weight.
                switch (attrName)
                {
                    case "fo:font-variant":
                        textProperties.FoFontVariant = attr.GetValue();
                        continue;
                    case "fo:text-transform":
                        textProperties.FoTextTransform = attr.GetValue();
                        continue;
                    case "fo:color":
                        textProperties.FoColor = attr.GetValue();
                        continue;
                    case "fo:background-color":
                        textProperties.FoBackgroundColor = attr.GetValue();
                        continue;
                    case "style:text-line-through-style":
                        textProperties.StyleLineThroughStyle = attr.GetValue();
                        continue;
                    case "style:text-line-through-type":
                        textProperties.StyleLineThroughType = attr.GetValue();
                        continue;
                    case "style:text-position":
                        textProperties.StyleTextPosition = attr.GetValue();
                        continue;
                    case "style:font-name":
                        textProperties.StyleFontName = attr.GetValue();
                        continue;
                    case "style:font-name-asian":
                        textProperties.StyleFontNameAsian = attr.GetValue();
                        continue;
                    case "fo:font-size": 
                        textProperties.FoFontSize = attr.GetValue();
                        continue;
                    case "fo:letter-spacing":
                        textProperties.FoLetterSpacing = attr.GetValue();
                        continue;
                    // The whole "fo:font-style" value, such as "italic" or "normal", is stored in
                    // FoFontItalic, not a bool.
                    case "fo:font-style":
                        textProperties.FoFontItalic = attr.GetValue();
                        continue;
                    // The braces around the cases below only form a block and do not change the
                    // flow; continue still moves on to the next attribute.
                    case "fo:text-shadow":
                        {
                            textProperties.FoTextShadow = attr.GetValue();
                        }
                        continue;
                    case "fo:text-reflection":
                        {
                            textProperties.FoTextReflection = attr.GetValue();
                        }
                        continue;
                    case "fo:text-glow":
                        {
                            textProperties.FoTextGlow = attr.GetValue();
                        }
                        continue;
                    case "fo:text-softedge":
                        {
                            textProperties.FoTextSoftedge = attr.GetValue();
                        }
                        continue;
                    case "style:text-underline-style":
                        textProperties.StyleTextUnderlineStyle = attr.GetValue();
                        continue;
                    case "style:text-underline-type":
                        textProperties.StyleTextUnderlineType = attr.GetValue();
                        continue;
                    case "style:text-underline-width":
                        textProperties.StyleTextUnderlineWidth = attr.GetValue();
                        continue;
                    case "style:text-underline-color":
                        textProperties.StyleTextUnderlineColor = attr.GetValue();
                        continue;
                    case "fo:font-weight":
                        textProperties.FoFontWeight = attr.GetValue();
                        continue;
                    case "fo:language":
                        textProperties.FoLanguage = attr.GetValue();
                        continue;
                    // The "fo:text-two-language" value goes to the property named TextTwoLanguage,
                    // without the Fo prefix.
                    case "fo:text-two-language":
                        textProperties.TextTwoLanguage = attr.GetValue();
                        continue;
                    case "fo:country":
                        textProperties.FoCountry = attr.GetValue();
                        continue;
                    case "fo:font-family":
                        textProperties.FoFontFamily = attr.GetValue();
                        continue;
                    case "fo:color-opacity":
                        textProperties.FoColorOpacity = attr.GetValue();
                        continue;
                    // The text outline color and width are kept as two separate strings.
                    case "fo:text-stroke-color":
                        textProperties.FoTextStrokeColor = attr.GetValue();
                        continue;
                    case "fo:text-stroke-width":
                        textProperties.FoTextStrokeWidth = attr.GetValue();
                        continue;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取文本属性中属性字段
        /// </summary>
        public static void ReadTextProperties(StyleTextProperties sourcePropertie, StyleTextProperties targetProperties)
        {
            // Each text field takes the target's value when it is not null and otherwise keeps the
            // source's. For example, target FoFontSize "24pt" over source "18pt" gives "24pt",
            // while a null target FoColor leaves the source color as it was. The source object is
            // changed in place.
            sourcePropertie.FoFontVariant = targetProperties.FoFontVariant ?? sourcePropertie.FoFontVariant;
            sourcePropertie.FoTextTransform = targetProperties.FoTextTransform ?? sourcePropertie.FoTextTransform;
            sourcePropertie.FoColor = targetProperties.FoColor ?? sourcePropertie.FoColor;
            sourcePropertie.FoBackgroundColor = targetProperties.FoBackgroundColor ?? sourcePropertie.FoBackgroundColor;
            sourcePropertie.StyleLineThroughStyle = targetProperties.StyleLineThroughStyle ?? sourcePropertie.StyleLineThroughStyle;
            sourcePropertie.StyleLineThroughType = targetProperties.StyleLineThroughType ?? sourcePropertie.StyleLineThroughType;
            sourcePropertie.StyleTextPosition = targetProperties.StyleTextPosition ?? sourcePropertie.StyleTextPosition;
            sourcePropertie.StyleFontName = targetProperties.StyleFontName ?? sourcePropertie.StyleFontName;
            sourcePropertie.StyleFontNameAsian = targetProperties.StyleFontNameAsian ?? sourcePropertie.StyleFontNameAsian;
            sourcePropertie.FoFontSize = targetProperties.FoFontSize ?? sourcePropertie.FoFontSize;
            sourcePropertie.FoLetterSpacing = targetProperties.FoLetterSpacing ?? sourcePropertie.FoLetterSpacing;
            sourcePropertie.FoFontItalic = targetProperties.FoFontItalic ?? sourcePropertie.FoFontItalic;
            sourcePropertie.FoTextShadow = targetProperties.FoTextShadow ?? sourcePropertie.FoTextShadow;
            sourcePropertie.FoTextReflection = targetProperties.FoTextReflection ?? sourcePropertie.FoTextReflection;
            sourcePropertie.FoTextGlow = targetProperties.FoTextGlow ?? sourcePropertie.FoTextGlow;
            sourcePropertie.FoTextSoftedge = targetProperties.FoTextSoftedge ?? sourcePropertie.FoTextSoftedge;
            sourcePropertie.FoFontFamily = targetProperties.FoFontFamily ?? sourcePropertie.FoFontFamily;
            sourcePropertie.FoColorOpacity = targetProperties.FoColorOpacity ?? sourcePropertie.FoColorOpacity;
            sourcePropertie.StyleTextUnderlineStyle = targetProperties.StyleTextUnderlineStyle ?? sourcePropertie.StyleTextUnderlineStyle;
            sourcePropertie.StyleTextUnderlineType = targetProperties.StyleTextUnderlineType ?? sourcePropertie.StyleTextUnderlineType;
            sourcePropertie.StyleTextUnderlineWidth = targetProperties.StyleTextUnderlineWidth ?? sourcePropertie.StyleTextUnderlineWidth;
            sourcePropertie.StyleTextUnderlineColor = targetProperties.StyleTextUnderlineColor ?? sourcePropertie.StyleTextUnderlineColor;
            sourcePropertie.FoFontWeight = targetProperties.FoFontWeight ?? sourcePropertie.FoFontWeight;
            sourcePropertie.FoLanguage = targetProperties.FoLanguage ?? sourcePropertie.FoLanguage;
            sourcePropertie.TextTwoLanguage = targetProperties.TextTwoLanguage ?? sourcePropertie.TextTwoLanguage;
            sourcePropertie.FoCountry = targetProperties.FoCountry ?? sourcePropertie.FoCountry;
            sourcePropertie.FoTextStrokeColor = targetProperties.FoTextStrokeColor ?? sourcePropertie.FoTextStrokeColor;
            sourcePropertie.FoTextStrokeWidth = targetProperties.FoTextStrokeWidth ?? sourcePropertie.FoTextStrokeWidth;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取表格列属性字段
        /// </summary>
        /// <param name="xmlTableColumnPropertiesNode">表格列属性结点</param>
        /// <param name="tableColumnProperties">表格列属性类</param>
        public static void ReadTableColumnProperties(NodeElement xmlTableColumnPropertiesNode, StyleTableColumnProperties tableColumnProperties)
        {
            // An invalid node leaves tableColumnProperties unchanged.
            if (!xmlTableColumnPropertiesNode.IsValid())
                return;

            for (NodeAttribute attr = xmlTableColumnPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                switch (attrName)
                {
                    case "style:column-width":
                        // The width stays a string with its unit, such as "3.5cm".
                        tableColumnProperties.StyleColumnWidth = attr.GetValue();
                        continue;
                    case "style:use-optimal-column-width":
                        // The flag is stored as its text, not as a bool.
                        tableColumnProperties.StyleUseOptimalColumnWidth = attr.GetValue();
                        continue;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取表格行属性字段
        /// </summary>
        /// <param name="xmlTableRowPropertiesNode">表格行属性结点</param>
        /// <param name="tableRowProperties">表格行属性类</param>
        public static void ReadTableRowProperties(NodeElement xmlTableRowPropertiesNode, StyleTableRowProperties tableRowProperties)
        {
            // An invalid node leaves tableRowProperties unchanged.
            if (!xmlTableRowPropertiesNode.IsValid())
                return;

            for (NodeAttribute attr = xmlTableRowPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                switch (attrName)
                {
                    case "style:row-height":
                        // The row height stays a string with its unit.
                        tableRowProperties.RowHeight = attr.GetValue();
                        continue;
                }
            }
        }


        //--------------------------------------------------------------
        /// <summary>
        /// 读取ListLevel属性字段
        /// </summary>
        /// <param name="xmlListLevelPropertiesNode">ListLevel属性结点</param>
        /// <param name="styleListLevelProperties">ListLevel属性类</param>
        public static void ReadListLevelProperties(NodeElement xmlListLevelPropertiesNode, StyleListLevelProperties styleListLevelProperties)
        {
            // An invalid node leaves styleListLevelProperties unchanged.
            if (!xmlListLevelPropertiesNode.IsValid())
                return;
            for (NodeAttribute attr = xmlListLevelPropertiesNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                switch (attrName)
                {
                    case "text:space-before":
                        // Only the "cm" unit is removed before the number is parsed. For example,
                        // "0.635cm" becomes 0.635f. A value in another unit, such as "0.25in", is
                        // left with its suffix, does not parse, and SpaceBefore keeps its value. The
                        // parse always uses the dot as the decimal separator.
                        float spaceBefore;
                        // When the parse fails the assignment below is skipped, so an earlier
                        // SpaceBefore value stays.
                        if (float.TryParse(attr.GetValue().Replace("cm", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out spaceBefore))
                            styleListLevelProperties.SpaceBefore = spaceBefore;
                        continue;
                    case "text:min-label-width":
                        // Unlike the spacing before, the minimum label width stays a raw string
                        // with its unit.
                        styleListLevelProperties.TextMinLabelWidth = attr.GetValue();
                        continue;
                }
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 读取 draw:page 属性字段
        /// </summary>
        /// <param name="styleBinaryNode">DrawingBinaryData属性结点</param>
        /// <param name="styleDrawingPage"> draw:page 属性类</param>
        public static void ReadDrawingBinaryData(NodeElement styleBinaryNode, StyleDrawingPage styleDrawingPage,string _loBinResDir)
        {
            // An invalid node adds nothing to styleDrawingPage.
            if (!styleBinaryNode.IsValid())
                return;
            // A new entry is made on each call, so every valid node read adds its own entry to the
            // page.
            PageBinaryDataProperties pageBinaryDataProperties = new PageBinaryDataProperties();
            for (NodeAttribute attr = styleBinaryNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                // The if/else chain works like the switches elsewhere: other attribute names are
                // skipped.
                if (attrName == "draw:style-name")
                {
                    pageBinaryDataProperties.drawStyleName = attr.GetValue();
                }
                else if (attrName == "draw:master-page-name")
                {
                    pageBinaryDataProperties.masterPageName = attr.GetValue();
                }
            }
            // The entry is added even when neither attribute was found; its fields then keep
            // whatever the new object starts with.
            styleDrawingPage.AddpageBinaryData(pageBinaryDataProperties);
        }

        /// <summary>
        /// Reads chart flags and types in the same way as the other readers: matched values are
        /// copied as raw strings, and unknown or absent attributes leave their fields unchanged.
        /// </summary>
        public static void ReadChartProperties(NodeElement styleChartNode, StyleChartProperties chartProperties)
        {
            if (!styleChartNode.IsValid())
                return;
            for (NodeAttribute attr = styleChartNode.FirstAttribute(); attr.IsValid(); attr = attr.NextAttribute())
            {
                String attrName = attr.GetName();
                switch (attrName)
                {
                    case "chart:stacked":
                        chartProperties.ChartStacked = attr.GetValue();
                        continue;
                    case "chart:percentage":
                        chartProperties.ChartPercentage = attr.GetValue();
                        continue;
                    case "chart:three-dimensional":
                        chartProperties.ChartThreeDimensional = attr.GetValue();
                        continue;
                    case "chart:deep":
                        chartProperties.ChartDeep = attr.GetValue();
                        continue;
                    case "chart:symbol-type":
                        chartProperties.ChartSymbolType = attr.GetValue();
                        continue;
                    case "chart:vertical":
                        chartProperties.ChartVertical = attr.GetValue();
                        continue;
                }
            }

        }

        public static void ReadMarkerPropertis(NodeElement styleMarkerNode, StyleMarkerProperties markerProperties)
        {
            // Unlike the other readers, this one also returns when the target object is null, so a
            // null marker is skipped instead of throwing.
            if(!styleMarkerNode.IsValid() || markerProperties == null)
            {
                return;
            }
            // Each attribute is looked up by name rather than found by walking the attribute list,
            // and an absent one leaves its field unchanged.
            var drawNameAttrKey = "draw:name";
            if (styleMarkerNode.HasAttribute(drawNameAttrKey))
            {
                markerProperties.DrawName = styleMarkerNode.AttributeString(drawNameAttrKey);
            }

            var drawDisplayNameAttrKey = "draw:display-name";
            if (styleMarkerNode.HasAttribute(drawDisplayNameAttrKey))
            {
                markerProperties.DrawDisplayName = styleMarkerNode.AttributeString(drawDisplayNameAttrKey);
            }

            // The viewBox is stored as one string, such as "0 0 20 30", and is not split into
            // numbers.
            var svgViewboxAttrKey = "svg:viewBox";
            if (styleMarkerNode.HasAttribute(svgViewboxAttrKey))
            {
                markerProperties.Viewbox = styleMarkerNode.AttributeString(svgViewboxAttrKey);
            }

            // The "svg:d" path data is copied unparsed.
            var svgPathAttrKey = "svg:d";
            if (styleMarkerNode.HasAttribute(svgPathAttrKey))
            {
                markerProperties.SvgPath = styleMarkerNode.AttributeString(svgPathAttrKey);
            }
        }

    }
}
