/*
 * Builds the pieces of a 2D shape. The constructor loads arrow SVG text once into a cache that
 * GetArrowSVGInfoByType searches. FactoryGetInstance picks the item class from the shape group.
 * PackageProperty wraps one SVG in a line-style property and, for non-line groups, a fill
 * property, and sets the arrow ends by shape type. Two static helpers turn shape names and stroke
 * or dash names from a PPT file into local enum values.
 */
using PriviZo.ShapeComponent;
using System.Collections.Generic;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using UnityEngine;

namespace PriviZo.ItemCut
{
    /// <summary>
    /// package Shape2DProperty For Shape2DBaseItem
    /// dataObj : exists one more, dataSource Reuse
    /// </summary>
    public class Shape2DFactory
    {
        /// <summary>
        /// Filled only by the constructor, with one entry per arrow name, in array order.
        /// </summary>
        private readonly List<ArrowsLineBaseItem.ArrowSVGInfo> _arrowSVGInfos = new List<ArrowsLineBaseItem.ArrowSVGInfo>();

        /// <summary>
        /// Paired by index with _arrowTypeEnum: name i goes with enum i, so index 1 pairs the
        /// second name with ShapeArrowType.arrow. The constructor loops over this array's length
        /// and indexes both arrays, so they must stay the same length and in the same order.
        /// </summary>
        private readonly string[] _arrowTypeName = new[] {"01 直线", "02 箭头", "03 方形", "04 菱形"};
        private readonly ShapeArrowType[] _arrowTypeEnum = new[]
            {ShapeArrowType.none, ShapeArrowType.arrow, ShapeArrowType.cube, ShapeArrowType.diamond};
        
        /// <summary>
        /// Each new factory loads all four arrow SVG texts by name through SVGAssetLoader.LoadText.
        /// </summary>
        public Shape2DFactory()
        {
            /**cache arrowType SVG*/
            for (int i = 0; i < _arrowTypeName.Length; i++)
            {
                ArrowsLineBaseItem.ArrowSVGInfo arrowSVG = new ArrowsLineBaseItem.ArrowSVGInfo();
                arrowSVG._svgName = _arrowTypeName[i];
                arrowSVG._arrowType = _arrowTypeEnum[i];
                arrowSVG._svgContent = SVGAssetLoader.LoadText(arrowSVG._svgName);
                _arrowSVGInfos.Add(arrowSVG);
            }
        }

        /// <summary>
        /// Linear search that returns the first cached entry with a matching arrow type, or null
        /// when none matches, so callers must check for null.
        /// </summary>
        public ArrowsLineBaseItem.ArrowSVGInfo GetArrowSVGInfoByType(ShapeArrowType type)
        {

            for (int i = 0; i < _arrowSVGInfos.Count; i++)
            {
                if (_arrowSVGInfos[i]._arrowType == type)
                    return _arrowSVGInfos[i];
            }
            return null;
        }
        
        /// <summary>
        /// Only group decides the class: Line gives an ArrowsLineBaseItem, and any other group
        /// gives a SimilarRectBaseShapeItem.
        /// </summary>
        public IItemShape FactoryGetInstance(CutShapeBasicType type,ShapeTypeGroup group)
        {
            IItemShape item = null;
            if (group == ShapeTypeGroup.Line)
            {
                item = new ArrowsLineBaseItem();
            }
            else
            {
                item = new SimilarRectBaseShapeItem();
            }
            return item;
        }

        /// <summary>
        /// The same svg instance backs both the line-style and fill properties. For the Line group
        /// the fill property is null, and that null is passed into Shape2DProperty.
        /// </summary>
        public Shape2DProperty PackageProperty(CutShapeBasicType type,ShapeTypeGroup group, ISvg svg)
        {
            Shape2DProperty Property = null;
            /// pass same svg for fill and lineStyle
            ILineStyleProperty lineStylePropert = GetLineStylePropert(group, svg);
            IFillProperty fillProperty = GetFillProperty(group,svg);
            if (type == CutShapeBasicType.arrow)
            {
                // Single arrow: head on the back end only, with the front end left plain.
                lineStylePropert.LineData._arrowTypeOfBack = ShapeArrowType.arrow;
                lineStylePropert.LineData._arrowTypeOfFront = ShapeArrowType.none;
            }
            else if (type == CutShapeBasicType.doubleArrow)
            {
                lineStylePropert.LineData._arrowTypeOfBack = ShapeArrowType.arrow;
                lineStylePropert.LineData._arrowTypeOfFront = ShapeArrowType.arrow;
            }
            else if (type == CutShapeBasicType.line)
            {
                // Types other than arrow, doubleArrow and line keep whatever arrow ends the new
                // LineStyleProperty started with.
                lineStylePropert.LineData._arrowTypeOfFront = ShapeArrowType.none;
                lineStylePropert.LineData._arrowTypeOfBack = ShapeArrowType.none;
            }

            Property = new Shape2DProperty(fillProperty, lineStylePropert, false);
            return Property;
        }

        /// <summary>
        /// Get the corresponding  property configuration of linestyle by [group] and [svg]
        /// </summary>
        /// <param name="group">current draw shap2d item group</param>
        /// <param name="svg">svg shared by fill and linestyle</param>
        /// <returns></returns>
        private ILineStyleProperty GetLineStylePropert(ShapeTypeGroup group,ISvg svg)
        {
            ILineStyleProperty property = null;
            // IsLineType is true only for the Line group.
            property = new LineStyleProperty(svg);
            (property as LineStyleProperty).IsLineType = group == ShapeTypeGroup.Line;
            return property;
        }

        /// <summary>
        /// Get the corresponding  property configuration of fill by [group] and [svg]
        /// </summary>
        /// <param name="group"></param>
        /// <param name="svg"></param>
        /// <returns></returns>
        private IFillProperty GetFillProperty(ShapeTypeGroup group,ISvg svg)
        {
            IFillProperty property = null;
            // Fill exists only for non-line groups.
            if (group != ShapeTypeGroup.Line)
            {
                property = new FillProperty(svg);
            }
            return property;
        }

        /** PPT ShapeType To Current Type By Name*/
        public static CutShapeBasicType ParsePPTShapeToLocalType(string pptShapeName)
        {
            // Trims the name, then keeps the text before the first space. For example, "  Oval 2 "
            // becomes "Oval 2", IndexOf returns 4, and the result is "Oval". A null name throws on
            // Trim.
            pptShapeName = pptShapeName.Trim();
            if (pptShapeName.IndexOf(" ") > 0)
            {
                string[] arr = pptShapeName.Split(' ');
                pptShapeName = arr[0];
            }
            
            // Stays none when no shape description matches exactly; otherwise the first match in
            // ListShape wins.
            CutShapeBasicType type = CutShapeBasicType.none;
            List<Shape> list = ShapeInfo.Instance.ListShape;
            for (int i = 0; i < list.Count; i++)
            {
                if (pptShapeName == list[i].description)
                {
                    type = list[i].ShapeType;
                    break;
                }
            }
            return type;
        }

        public static DashedLineType ParsePPTLineTypeToLocal(string pptStrokeType, string pptDashName)
        {
            // Both strings are trimmed only when both are non-empty. A stroke type of " solid"
            // with an empty dash name is left untrimmed, fails to match "solid", and ends in the
            // error branch.
            if (!string.IsNullOrEmpty(pptStrokeType) && !string.IsNullOrEmpty(pptDashName))
            {
                pptStrokeType = pptStrokeType.Trim();
                pptDashName = pptDashName.Trim();
            }

            // Default result. It is also returned for a "dash" stroke whose dash name matches no
            // case in the switch.
            DashedLineType type = DashedLineType.line;
            if (pptStrokeType == "solid"/** line  */)
            {
                type = DashedLineType.line;
            }
            else if( pptStrokeType == "dash") /** there are multiple forms of brokenLine  */
            {
                switch (pptDashName)
                {
                    case "SysDot":
                        type = DashedLineType.round;
                        break;
                    case "SysDash":
                        type = DashedLineType.dash;
                        break;
                    case "Dashed_20__28_var_29_":
                        type = DashedLineType.dashedVar;
                        break;
                    case "DashDot":
                        type = DashedLineType.dashDot;
                        break;
                    case "LongDash":
                        type = DashedLineType.longDash;
                        break;
                    case "LongDashDot":
                        type = DashedLineType.longDashDot;
                        break;
                    case "LongDashDotDot":
                        type = DashedLineType.longDashDotDot;
                        break;
                }
                
            }
            else
            {
                //other
                UnityEngine.Debug.LogError("the stroke type is unable to identify : "+pptStrokeType);
            }
            
            // Every path returns a value: an unrecognised stroke type is logged as an error but
            // still yields line.
            return type;
        }
    }
}
