/*
 * Describes vector content for the renderer. CustomShape holds an SVG-style path with fill,
 * outline and rotation, CustomLine holds a polyline with its stroke, and LineInfo and CapInfo
 * describe strokes and their end caps. Both drawables implement IDrawable: IsValid decides whether
 * there is anything to draw, and Draw hands the object to the shape drawer registered in
 * PImageAdapter. Points and sizes use UnityEngine's Vector2, while the System.Drawing types are
 * reached through aliases.
 */
using System;
using System.Linq;
using System.Drawing;
using PriviZo.PPTParseRender;

using XFGraphic = System.Drawing.Graphics;
using Matrix = System.Drawing.Drawing2D.Matrix;
using MatrixOrder = System.Drawing.Drawing2D.MatrixOrder;
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    public struct SvgInfo
    {
        public string svgPath;
        public Vector2 viewbox;

        public override string ToString()
        {
            return "SvgPath:" + svgPath + ",Viewbox:" + viewbox;
        }
    }

    public struct LineInfo
    {
        public FillType fillType;
        public float width;

        public float[] compoundArray; // CompoundLines

        public float[] dashPattern;

        /// <summary>
        /// null | flat | round | square
        /// </summary>
        public EndpointType endpoint;

        /// <summary>
        /// null | round | bevel | miter
        /// </summary>
        public JoinType join;

        public CapInfo startCap, endCap;

        public SolidFillParam solidFillParam;
        public GradientFillParam gradientFillParam;

        /// <summary>
        /// A stroke counts only with a fill type other than None and a width that is not negative;
        /// a width of 0 still passes.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return fillType != FillType.None && width >= 0;
            }
        }

        public override string ToString()
        {
            if (!IsValid)
            {
                return "Invalid";
            }

            // sa and sb start as null, and concatenating onto null yields plain text, so a missing
            // array leaves that field empty. Each value gets a trailing comma, so {1,2} prints as
            // "1,2,".
            string sa = null;
            if (compoundArray != null)
            {
                for (int i = 0; i < compoundArray.Length; i++)
                {
                    sa += compoundArray[i] + ",";
                }
            }

            string sb = null;
            if (dashPattern != null)
            {
                for (int i = 0; i < dashPattern.Length; i++)
                {
                    sb += dashPattern[i] + ",";
                }
            }

            string info =    "Width:" + width + ",Compounds:" + sa +
                             ",DashPattern:" + sb + ",Endpoint:" + endpoint +
                             ",Join:" + join + ",StartCap:" + startCap +
                               ",EndCap:" + endCap + ",FillType:" + fillType;
            // Only the fill parameters matching fillType are printed; every other fill type prints
            // none.
            if (fillType == FillType.Solid)
            {
                info += ",Solid:" + solidFillParam;
            }
            else if (fillType == FillType.Gradient)
            {
                info += ",Gradient:" + gradientFillParam;
            }
            return info;
        }
    }

    public struct CapInfo
    {
        public enum CapType
        {
            None = 0,
            ArrowEnd = 1,

            ArrowOpen = 2,

            Stealth = 3,

            Diamond = 4,

            Ellipse = 5,
        }

        public CapType type;

        public Vector2 size;

        public override string ToString()
        {
            return "Type:" + type + ",Size:" + size;
        }
    }

    public class CustomLine : IDrawable
    {
        public Vector2[] points;

        public LineInfo lineInfo;

        #region IDrawable
        public bool IsValid
        {
            get
            {
                // A line needs a valid stroke and at least two points.
                if (lineInfo.IsValid && points != null && points.Length > 1 )
                {
                    // Points that all equal the first one have no length, so at least one point
                    // must differ: {(1,1),(1,1)} is rejected and {(1,1),(2,1)} passes.
                    return points.Any(x => x!= points[0]);
                }
                return false;
            }
        }

        public PImage Draw()
        {
            // ShapeDrawer is filled in by PImageAdapter's static constructor before first use.
            return PImageAdapter.ShapeDrawer.DrawLine(this);
        }
        #endregion

        public override string ToString()
        {
            string p = null;
            if (points != null)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    p = p + points[i] + ",";
                }
            }

            return "Points:" + p + ",LineInfo:" + lineInfo;
        }
    }

    public class CustomShape : IDrawable
    {
        public float rotation;

        public FillParam fillInfo;

        public Vector2 realSize;

        public SvgInfo svgInfo;

        public LineInfo lineInfo;

        #region IDrawable
        public bool IsValid
        {
            get
            {
                string pathData = svgInfo.svgPath;
                if (!string.IsNullOrEmpty(pathData))
                {
                    // The path is split on 'N' with empty pieces dropped, so a path made only of
                    // 'N' characters yields no pieces and the shape is invalid.
                    string[] pathslist = pathData.Split(new char[] { 'N' }, StringSplitOptions.RemoveEmptyEntries);
                    // Besides a non-empty path, either a valid fill or a valid outline is enough;
                    // with neither, nothing would be drawn.
                    if (pathslist != null && pathslist.Length > 0 && (fillInfo.IsValid || lineInfo.IsValid))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public PImage Draw()
        {
            return PImageAdapter.ShapeDrawer.Draw(this);
        }
        #endregion

        public override string ToString()
        {
            return "Rotation:" + rotation + ",FillInfo:" + fillInfo + ",RealSize:" + realSize + ",SvgInfo:" + svgInfo + ",LineInfo:" + lineInfo;
        }
    }
}
