/*
 * Builds the parts of a 2D shape and converts presentation shape and line names to local enums. On
 * construction it loads one arrow SVG text for each of four arrow kinds, which
 * GetArrowSVGInfoByType then serves. FactoryGetInstance picks the item class by group, and
 * PackageProperty bundles matching line and fill properties around the same SVG. The two static
 * parsers have no shared state: one looks up ShapeInfo's shape list by description, the other maps
 * stroke and dash names.
 */
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ShapeComponent {
    public class Shape2DFactory {
        private readonly List<ArrowsLineBaseItem.ArrowSVGInfo> _arrowSVGInfos = new List<ArrowsLineBaseItem.ArrowSVGInfo>();
        /// <summary>
        /// Index-matched with _arrowTypeEnum: entry i's name is the asset loaded for entry i's
        /// arrow type, so both arrays must keep the same length and order.
        /// </summary>
        private readonly string[] _arrowTypeName = new string[] { "01 直线", "02 箭头", "03 方形", "04 菱形" };
        private readonly ShapeArrowType[] _arrowTypeEnum = new ShapeArrowType[] { ShapeArrowType.pointless, ShapeArrowType.triangle, ShapeArrowType.oval, ShapeArrowType.rhombus };

        public Shape2DFactory() {
            for (int i = 0; i < _arrowTypeName.Length; i++) {
                ArrowsLineBaseItem.ArrowSVGInfo info = new ArrowsLineBaseItem.ArrowSVGInfo();
                info._svgName = _arrowTypeName[i];
                info._arrowType = _arrowTypeEnum[i];
                // Loads the SVG text by name once per arrow kind; later lookups reuse this
                // content.
                info._svgContent = SVGAssetLoader.LoadText(info._svgName);
                _arrowSVGInfos.Add(info);
            }
        }

        /// <summary>
        /// Linear search that returns the first info with the given arrow type, or null when no
        /// loaded kind matches.
        /// </summary>
        public ArrowsLineBaseItem.ArrowSVGInfo GetArrowSVGInfoByType(ShapeArrowType type) {
            for (int i = 0; i < _arrowSVGInfos.Count; i++) {
                if (_arrowSVGInfos[i]._arrowType == type)
                    return _arrowSVGInfos[i];
            }
            return null;
        }

        //产品实例工厂方法
        public IItemShape FactoryGetInstance(ShapeBasicType type, ShapeTypeGroup group) {
            //实例化形状 显示在画布上的显示
            IItemShape shape = null;
            // Only the 公共线形 group gets an arrow-line item; every other group gets the
            // rectangle-like item.
            if (group == ShapeTypeGroup.公共线形) {
                shape = new ArrowsLineBaseItem();
            }
            else {
                shape = new SimilarRectBaseShapeItem();
            }
            return shape;
        }

        //属性栏属性得到的套包
        public Shape2DProperty PackageProperty(ShapeBasicType type, ShapeTypeGroup group, ISvg svg) {
            // The line property is always created, while the fill property is null for the 公共线形
            // group, so the bundle then carries no fill.
            Shape2DProperty prop = null;
            ILineStyleProperty lineprop = GetLineStylePropert(group, svg);
            IFillProperty fillprop = GetFillProperty(group, svg);
            // arrow puts a triangle at the back end only, doubleArrow at both ends, and line at
            // neither; other types keep LineData's default arrow ends.
            if (type == ShapeBasicType.arrow) {
                lineprop.LineData._arrowTypeOfBack = ShapeArrowType.triangle;
                lineprop.LineData._arrowTypeOfFront = ShapeArrowType.pointless;
            }
            else if (type == ShapeBasicType.doubleArrow) {
                lineprop.LineData._arrowTypeOfBack = ShapeArrowType.triangle;
                lineprop.LineData._arrowTypeOfFront = ShapeArrowType.triangle;
            }
            else if (type == ShapeBasicType.line) {
                lineprop.LineData._arrowTypeOfFront = ShapeArrowType.pointless;
                lineprop.LineData._arrowTypeOfBack = ShapeArrowType.pointless;
            }
            prop = new Shape2DProperty(fillprop, lineprop, false);
            return prop;
        }

        private ILineStyleProperty GetLineStylePropert(ShapeTypeGroup group, ISvg svg) {
            ILineStyleProperty prop = null;
            prop = new LineStyleProperty(svg);
            (prop as LineStyleProperty).IsLineType = group == ShapeTypeGroup.公共线形;
            return prop;
        }
        private IFillProperty GetFillProperty(ShapeTypeGroup group, ISvg svg) {
            IFillProperty prop = null;
            // Line-group shapes have no fill, so null is returned for them.
            if (group != ShapeTypeGroup.公共线形)
                prop = new FillProperty(svg);
            return prop;
        }

        /// <summary>
        /// Trims the name and keeps only the text before its first space, e.g. "rect 12" becomes
        /// "rect". It then returns the ShapeType of the first ShapeInfo entry whose description
        /// equals that text exactly, or none when nothing matches.
        /// </summary>
        public static ShapeBasicType ParsePPTShapeToLocalType(string pptShapeName) {
            pptShapeName = pptShapeName.Trim();
            if (pptShapeName.IndexOf(" ") > 0) {
                string[] strs = pptShapeName.Split(' ');
                pptShapeName = strs[0];
            }
            ShapeBasicType result = ShapeBasicType.none;
            List<Shape> shapes = ShapeInfo.Instance.ListShape;
            for (int i = 0; i < shapes.Count; i++) {
                if (pptShapeName == shapes[i].description) {
                    result = shapes[i].ShapeType;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Trims both names only when both are non-empty. "solid" gives the solid style. "dash"
        /// maps the dash name through the switch, e.g. "LongDash" gives linestyle_LongDash, and an
        /// unknown dash name stays solid. Any other stroke type, null included, logs an error and
        /// returns solid. All comparisons are case-sensitive.
        /// </summary>
        public static DashedLineType ParsePPTLineTypeToLocal(string pptStrokeType, string pptDashName) {
            if (!string.IsNullOrEmpty(pptStrokeType) && !string.IsNullOrEmpty(pptDashName)) {
                pptStrokeType = pptStrokeType.Trim();
                pptDashName = pptDashName.Trim();
            }

            DashedLineType result = DashedLineType.linestyle_solid;
            if (pptStrokeType == "solid") {
                result = DashedLineType.linestyle_solid;
            }
            else if (pptStrokeType == "dash") {
                switch (pptDashName) {
                    case "SysDot":
                        result = DashedLineType.linestyle_SysDot;
                        break;
                    case "SysDash":
                        result = DashedLineType.linestyle_SysDash;
                        break;
                    case "Dashed_20__28_var_29_":
                        result = DashedLineType.linestyle_SysDashVar;
                        break;
                    case "DashDot":
                        result = DashedLineType.linestyle_DashDot;
                        break;
                    case "LongDash":
                        result = DashedLineType.linestyle_LongDash;
                        break;
                    case "LongDashDot":
                        result = DashedLineType.linestyle_LongDashDot;
                        break;
                    case "LongDashDotDot":
                        result = DashedLineType.linestyle_LongDashDotDot;
                        break;
                    default:
                        break;
                }
            }
            else {
                Debug.LogError("the stroke type is unable to identify : " + pptStrokeType);
            }
            return result;
        }
    }
}
