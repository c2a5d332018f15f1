/*
 * Rasterises line strokes, borders around images and SVG-path shapes with System.Drawing into new
 * bitmaps wrapped as PImage. The geometry is measured first with a pen whose colour is still
 * empty, a bitmap is sized from those bounds, and only then does FillPen give the pen its colour
 * or a gradient brush sized to the result. Draw splits a shape's path into sub-paths, merges their
 * transformed bounds, and queues one deferred draw per sub-path that runs once the canvas is
 * known. Exceptions are logged and end in null, or in the untouched input image for the border
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using UnityEngine;
using Debug = PriviZo.PPTParseRender.PLog;
using Graphics = System.Drawing.Graphics;
using Color = System.Drawing.Color;

namespace PriviZo.PPTParseRender
{
    internal class GDIShapeDrawer : IShapeDrawer
    {
        /// <summary>
        /// Draws a border around an existing image. The image rectangle is widened by the pen, so
        /// the new bitmap grows by the part of the stroke outside it: a 100x50 image with a 10-wide
        /// pen gives about 110x60.
        /// </summary>
        public PImage DrawLine(LineInfo lineInfo, PImage baseImage)
        {
            try
            {
                int imgWidth = baseImage.Width;
                int imgHeight = baseImage.Height;
                Rectangle rect = new Rectangle(0, 0, imgWidth, imgHeight);
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(rect);
                using (var measurePen = GetMeasurePen(lineInfo))
                {
                    path.Widen(measurePen);
                    var bound = path.GetBounds();
                    path.Dispose();
                    var width = (int)Mathf.CeilToInt(bound.Width);
                    var height = (int)Mathf.CeilToInt(bound.Height);
                    Bitmap newBmp = new Bitmap(width, height);
                    using (Graphics graphics = Graphics.FromImage(newBmp))
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = PixelOffsetMode.Half;
                        // The widened bounds start left of and above 0,0, and shifting by their
                        // negated origin keeps the outer half of the stroke on the bitmap.
                        graphics.TranslateTransform(-bound.X, -bound.Y);
                        graphics.DrawImage(baseImage.GdiImage, new RectangleF(0, 0, imgWidth, imgHeight));
                        // Colour is applied only here, because the pen stays empty while it is
                        // used for measuring.
                        FillPen(measurePen, lineInfo, width, height);
                        graphics.DrawRectangle(measurePen, rect);
                    }
                    // The input image is released once the new bitmap is drawn, while the error
                    // path below hands that same image back instead.
                    baseImage.Dispose();
                    return PImage.FromGDIImage(newBmp);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("DrawImageLine Error:Ex:{0}", e);
                return baseImage;
            }
        }

        /// <summary>
        /// Strokes an open polyline into a bitmap sized to the widened stroke. Returns null for a
        /// missing or invalid line, or when drawing throws.
        /// </summary>
        public PImage DrawLine(CustomLine itemLine)
        {
            if (itemLine == null || !itemLine.IsValid) return null;
            try
            {
                var vectorCount = itemLine.points.Length;
                System.Drawing.PointF[] points = new System.Drawing.PointF[vectorCount];
                for (int i = 0; i < vectorCount; i++)
                {
                    points[i] = new PointF(itemLine.points[i].x, itemLine.points[i].y);
                }
                GraphicsPath path = new GraphicsPath();
                path.AddLines(points);
                // These are the bounds before widening, and their gap to the widened bounds is the
                // stroke's overhang, which later becomes the drawing offset.
                var oriBound = path.GetBounds();
                using (var measurePen = GetMeasurePen(itemLine.lineInfo))
                {
                    path.Widen(measurePen);
                    var bound = path.GetBounds();
                    path.Dispose();
                    var width = (int) Mathf.CeilToInt(bound.Width);
                    var height = (int)Mathf.CeilToInt(bound.Height);
                    Bitmap newBmp = new Bitmap(width, height);
                    using (Graphics graphics = Graphics.FromImage(newBmp))
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.PixelOffsetMode = PixelOffsetMode.Half;
                        graphics.TranslateTransform(oriBound.X - bound.X, oriBound.Y - bound.Y);
                        FillPen(measurePen, itemLine.lineInfo, width,height);
                        graphics.DrawLines(measurePen, points);
                    }
                    return PImage.FromGDIImage(newBmp);
                }
               
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("## Uni Error ## Cls:GDIShapeDrawer Func:DrawLine Info:{0}", e);
                return null;
            }
        }

        /// <summary>
        /// Rasterises a shape whose outline is an SVG path in viewbox units, scaled to realSize and
        /// rotated about its centre. The bitmap grows symmetrically to hold strokes or rotated
        /// parts that spill past realSize, and its size is then capped. Returns null for an invalid
        /// shape, when no sub-path is found, or on any exception.
        /// </summary>
        public PImage Draw(CustomShape shape)
        {
            if (shape == null || !shape.IsValid) return null;
            try
            {
                //首先拆分图形svg path，分层次绘制
                string[] svgPathArray = shape.svgInfo.svgPath.Split(new[] { 'N' }, StringSplitOptions.RemoveEmptyEntries);
                //获取svgInfo中的viewbox，再根据shape的定义size，计算缩放比
                Vector2 viewbox = shape.svgInfo.viewbox;
                //这里添加一些容错处理
                viewbox.x = viewbox.x == 0 ? 1 : viewbox.x;
                viewbox.y = viewbox.y == 0 ? 1 : viewbox.y;
                // A zero viewbox side has already been replaced by 1, so the scale never divides
                // by zero. A 10x10 viewbox on a 200x100 shape gives scaleX 20 and scaleY 10.
                float scaleX = shape.realSize.x / viewbox.x;
                float scaleY = shape.realSize.y / viewbox.y;

                // This is the union of all transformed sub-path bounds, and it stays null when the
                // split produced no pieces, which makes the method return null.
                PRect? totalRealBound = null;
                // Drawing is deferred: each sub-path adds a closure here, and all of them run
                // together once the canvas origin and size are known.
                Action<Graphics, Matrix,Pen,Vector2Int> drawAction = null;
                // The matrix scales first, then rotates by the negated shape angle about the
                // centre of realSize. The rotation is appended, so it acts on coordinates that are
                // already scaled.
                Matrix matrix = new Matrix(scaleX, 0, 0, scaleY, 0, 0);
                float rotationAngle = -shape.rotation;
                if (rotationAngle != 0)
                {
                    matrix.RotateAt(rotationAngle, new PointF(shape.realSize.x / 2, shape.realSize.y / 2), MatrixOrder.Append);
                }
                // The pen is created by the first stroked sub-path and shared by every later one.
                // It stays null when no sub-path is stroked or the line is invalid, and the draw
                // closures then skip outlines.
                Pen strokePen = null;
                for (var svgIdx = 0; svgIdx < svgPathArray.Length; svgIdx++)
                {
                    // Letters after the first character act as flags: S turns off the outline, F
                    // turns off the fill, and H, I, J or K shift brightness. A letter at index 0
                    // does not count, because every check needs an index above 0.
                    var splitSvgPath = svgPathArray[svgIdx].Trim();
                    var graphicsPath = SvgCalculator.GetGraphicsPath(splitSvgPath);
                    graphicsPath.Transform(matrix);
                    PRect itemBound;
                    if (splitSvgPath.IndexOf("S") <= 0 && shape.lineInfo.IsValid) //默认轮廓可见
                    {
                        if (strokePen == null)
                        {
                            strokePen = GetMeasurePen(shape.lineInfo);
                        }
  
                        // Stroked sub-paths are measured with the shared pen, whose colour is
                        // still unset at this point.
                        itemBound = GDIPathExtend.GetRealBounds(graphicsPath, strokePen);
                    }
                    else
                    {
                        if (rotationAngle == 0)
                        {//这种情况下不存在应Ppt旋转产生的偏移，直接使用Path的Bound即可
                            itemBound = new PRect(graphicsPath.GetBounds());
                        }
                        else
                        {//存在大量计算 稍微靠后执行
                            itemBound = GDIPathExtend.GetRealBounds(graphicsPath);                          
                        }
                    }                   
                    if (!totalRealBound.HasValue)
                        totalRealBound = itemBound;
                    else
                        totalRealBound = PRect.Union(totalRealBound.Value,itemBound);
                    //缓存下绘制
                    drawAction += (graphics,mt,pen,rect) =>
                    {
                        graphicsPath.Transform(mt);
                        //填充
                        if (splitSvgPath.IndexOf("F") > 0)
                        {
                            //无填充
                        }
                        else
                        {
                            // Gets the shape's fill adjusted by this sub-path's brightness letter,
                            // if it has one.
                            var fillInfo = SvgPathConvert(shape.fillInfo, splitSvgPath);

                            // When an overlay type is present, it is painted first by switching
                            // the fill type to it and using SourceOver compositing.
                            if (fillInfo.overlay != FillType.None)
                            {
                                fillInfo.fillType = fillInfo.overlay;
                                using (var brush = GDIBrushFactory.CreateBrush(fillInfo, rect.x, rect.y,
                                           graphicsPath))
                                {
                                    if (brush != null)
                                    {
                                        graphics.CompositingMode = CompositingMode.SourceOver;
                                        graphics.FillPath(brush,
                                            graphicsPath);
                                    }
                                }
                            }

                            if (fillInfo.fillType != FillType.None)
                            {
                                using (var brush = GDIBrushFactory.CreateBrush(fillInfo, rect.x, rect.y,
                                           graphicsPath))
                                {
                                    if (brush != null)
                                    {
                                        graphics.FillPath(brush,
                                            graphicsPath);
                                    }
                                }
                            }
                        }

                        //轮廓
                        if (splitSvgPath.IndexOf("S") <= 0 && pen != null)
                        {
                            graphics.DrawPath(pen, graphicsPath);
                        }
                        graphicsPath?.Dispose();
                    };
                }
                // The transforms are already applied to every path, so the scale-and-rotate matrix
                // is no longer needed.
                matrix.Dispose();

                if (!totalRealBound.HasValue)
                    return null;
                //范围改变了 需要用matrix 重新调整  使得0，0为起始点
                float offsetRight = totalRealBound.Value.Right - shape.realSize.x;
                float offsetLeft = -totalRealBound.Value.X;
                float offsetTop = -totalRealBound.Value.Y;
                float offsetBottom = totalRealBound.Value.Bottom - shape.realSize.y;

                // Adding the larger overhang on each axis to both sides keeps realSize centred. A
                // 100-wide shape whose bounds run from -5 to 110 has overhangs of 5 and 10, so the
                // canvas starts at -10 and is 120 wide.
                float xOffset = Mathf.Max(offsetLeft, offsetRight);
                float yOffset = Mathf.Max(offsetTop, offsetBottom);

                float canvasX = 0f;
                float canvasY = 0f;
                float canvasW = shape.realSize.x;
                float canvasH = shape.realSize.y;
                if (xOffset > 0)
                {
                    canvasX -= xOffset;
                    canvasW += xOffset * 2;
                }

                if (yOffset > 0)
                {
                    canvasY -= yOffset;
                    canvasH += yOffset * 2;
                }

                PRect canvasRect = new PRect(canvasX, canvasY, canvasW, canvasH);

                // The pixel size is capped, and the drawing is scaled down to match the capped
                // size.
                Vector2 calcSize = LimitImageSize(canvasRect.Size);
                int calcWidth = Mathf.CeilToInt(calcSize.x);
                int calcHeight = Mathf.CeilToInt(calcSize.y);
                Bitmap newBmp = new Bitmap(calcWidth, calcHeight);
                using (Graphics graphics = Graphics.FromImage(newBmp))
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    graphics.PixelOffsetMode = PixelOffsetMode.Half;
                    // The scale drops below 1 only on an axis that LimitImageSize shrank, so
                    // oversized drawings are fitted to the bitmap and the rest draw at 1:1.
                    graphics.ScaleTransform(Mathf.Min(calcSize.x / canvasW, 1f), Mathf.Min(calcSize.y / canvasH, 1f));
                    // Shifts canvas coordinates so the canvas origin, which can be negative, lands
                    // on bitmap 0,0.
                    using (Matrix matrix2 = new Matrix(1, 0, 0, 1, -canvasRect.X, -canvasRect.Y))
                    {
                        if (strokePen != null)
                        {
                            // The pen colour or gradient is applied only after all measuring is
                            // done. A gradient spans the overall bounds, truncated to whole
                            // pixels.
                            FillPen(strokePen,shape.lineInfo,(int)totalRealBound.Value.Size.x ,(int)totalRealBound.Value.Size.y );
                        }
                        // The canvas size, truncated to integers, is the size each closure passes
                        // to the brush factory.
                        drawAction?.Invoke(graphics, matrix2,strokePen, new Vector2Int((int)canvasW,(int)canvasH));
                        strokePen?.Dispose();
                    }
                }


                return PImage.FromGDIImage(newBmp);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("## Uni Error ## Cls:GDIShapeDrawer Func:Draw Info:{0}", e);
                return null;
            }
        }

        /// <summary>
        /// Caps the longer side at 4096 while keeping the aspect ratio, so 8192x2048 becomes
        /// 4096x1024. Afterwards each side is raised to at least 2.
        /// </summary>
        private Vector2 LimitImageSize(Vector2 src)
        {
            float width = src.x;
            float height = src.y;
            float ratio = 1f;
            float maxSize = 4096;
            if (width>maxSize||height>maxSize)
            {
                float ratioWidth = width / maxSize;
                float ratioHeight = height / maxSize;
                if (ratioWidth > ratioHeight)
                {
                    ratio = 1 / ratioWidth;
                    width = maxSize;
                    height *= ratio;
                }
                else
                {
                    ratio = 1 / ratioHeight;
                    width *= ratio;
                    height = maxSize;
                }
            }
            width = Math.Max(2, width);
            height =  Math.Max(2, height);
            return new Vector2(width, height);
        }

        /// <summary>
        /// Gives the pen its paint: a solid colour, or a gradient brush sized width by height.
        /// Other fill types keep the empty colour set by GetMeasurePen, so the stroke paints
        /// nothing visible.
        /// </summary>
        private void FillPen(Pen pen, LineInfo lineInfo, int width, int height)
        {
            switch (lineInfo.fillType)
            {
                case FillType.Solid:
                    pen.Color = lineInfo.solidFillParam.solidColor;
                    break;
                case FillType.Gradient:
                    pen.Brush = GradientBrushFactory.GetBrush(lineInfo.gradientFillParam, width, height, null);
                    break;
            }
        }

        /// <summary>
        /// Builds a pen from the line's width, dash pattern, join and caps, with an empty colour.
        /// Callers measure with it first and then colour it through FillPen, and the dash pattern
        /// and compound array are set only when non-empty.
        /// </summary>
        private Pen GetMeasurePen(LineInfo lineInfo)
        {
            Pen pen = new Pen(Color.Empty, lineInfo.width);
            if (lineInfo.dashPattern != null && lineInfo.dashPattern.Length > 0)
            {
                pen.DashPattern = lineInfo.dashPattern;
            }
            pen.DashCap = ConvertDashCap(lineInfo.endpoint);
            pen.LineJoin = ConvertLineJoin(lineInfo.join);

            // A custom cap takes priority over the endpoint style. Otherwise the endpoint style
            // picks a built-in cap, and any other endpoint value keeps the pen's default.
            CustomLineCap startCap = ConvertLineCap(lineInfo.startCap);
            if (startCap != null)
            {
                pen.CustomStartCap = startCap;
            }
            else
            {
                switch (lineInfo.endpoint)
                {
                    case EndpointType.Plane:
                        pen.StartCap = LineCap.Flat;
                        break;
                    case EndpointType.Square:
                        pen.StartCap = LineCap.Square;
                        break;
                    case EndpointType.Circular:
                        pen.StartCap = LineCap.Round;
                        break;
                }
            }

            CustomLineCap endCap = ConvertLineCap(lineInfo.endCap);
            if (endCap != null)
            {
                pen.CustomEndCap = endCap;
            }
            else
            {
                switch (lineInfo.endpoint)
                {
                    case EndpointType.Plane:
                        pen.EndCap = LineCap.Flat;
                        break;
                    case EndpointType.Square:
                        pen.EndCap = LineCap.Square;
                        break;
                    case EndpointType.Circular:
                        pen.EndCap = LineCap.Round;
                        break;
                }
            }
            if (lineInfo.compoundArray != null && lineInfo.compoundArray.Length > 0)
                pen.CompoundArray = lineInfo.compoundArray;
            return pen;
        }

        /// <summary>
        /// Turns a cap description into a GDI+ custom cap sized by capInfo.size, which GDI+ scales
        /// by the pen width. Returns null for CapType.None, for unlisted types, or when
        /// construction throws, and GetMeasurePen then falls back to a plain cap.
        /// </summary>
        private CustomLineCap ConvertLineCap(CapInfo capInfo)
        {
            CustomLineCap lineCap = null;
            try
            {
                if (capInfo.type != CapInfo.CapType.None)
                {
                    var w = capInfo.size.x;
                    var h = capInfo.size.y;
                    switch (capInfo.type)
                    {
                        case CapInfo.CapType.ArrowEnd:
                            lineCap = new AdjustableArrowCap(w, h, true);
                            break;
                        case CapInfo.CapType.ArrowOpen:
                            // w becomes half the width plus 0.5 and sets the arms of an open V
                            // that has its tip at the middle point. The cap is a stroke path, so
                            // it is not filled.
                            w =  w / 2 + 0.5f;
                            using (GraphicsPath arrowPath = new GraphicsPath())
                            {
                                var arrowPoints = new PointF[]
                                {
                                    new PointF(-w, -h - 0.293f),
                                    new PointF(0, -0.293f),
                                    new PointF(w, -h - 0.293f),
                                };
                                arrowPath.AddLines(arrowPoints);
                                lineCap = new CustomLineCap(null, arrowPath, LineCap.Round, 0.293f);
                            }

                            break;
                        case CapInfo.CapType.Stealth:
                            // Stealth is a filled arrow whose base is notched in by half its
                            // height.
                            lineCap = new AdjustableArrowCap(w, h, true)
                            {
                                MiddleInset = 0.5f * h
                            };
                            break;
                        case CapInfo.CapType.Diamond:
                            // Diamond and ellipse caps are filled paths centred on the end of the
                            // line.
                            using (GraphicsPath diamondPath = new GraphicsPath())
                            {
                                var diamondPoints = new PointF[]
                                {
                                    new PointF(0, -h / 2),
                                    new PointF(w / 2, 0),
                                    new PointF(0, h / 2),
                                    new PointF(-w / 2, 0),
                                    new PointF(0, -h / 2),
                                };
                                diamondPath.AddLines(diamondPoints);
                                lineCap = new CustomLineCap(diamondPath, null);
                            }
                            break;
                        case CapInfo.CapType.Ellipse:
                            using (GraphicsPath ellipsePath = new GraphicsPath())
                            {
                                ellipsePath.AddEllipse(new RectangleF(0, 0, w, h));
                                using (Matrix matrix = new Matrix(1, 0, 0, 1, -w / 2, -h / 2))
                                {
                                    ellipsePath.Transform(matrix);
                                }
                                lineCap = new CustomLineCap(ellipsePath, null);
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                lineCap = null;
                Debug.LogErrorFormat("## Uni Error ## Cls:ObjectsImageDrawer Func:ConvertLineCap Info:{0}", e);
            }
            return lineCap;
        }

        /// <summary>
        /// DashCap has no square style, so Square endpoints get flat dash ends like Plane, and
        /// unlisted values also fall back to Flat.
        /// </summary>
        private DashCap ConvertDashCap(EndpointType endpointType)
        {
            DashCap dashCap = DashCap.Flat;
            switch (endpointType)
            {
                case EndpointType.Plane:
                    dashCap = DashCap.Flat;
                    break;
                case EndpointType.Square:
                    dashCap = DashCap.Flat;
                    break;
                case EndpointType.Circular:
                    dashCap = DashCap.Round;
                    break;
            }
            return dashCap;
        }

        /// <summary>
        /// Unlisted join types fall back to miter, the same as Mitre.
        /// </summary>
        private LineJoin ConvertLineJoin(JoinType joinType)
        {
            LineJoin lineJoin = LineJoin.Miter;
            switch (joinType)
            {
                case JoinType.Circular:
                    lineJoin = LineJoin.Round;
                    break;
                case JoinType.Prism:
                    lineJoin = LineJoin.Bevel;
                    break;
                case JoinType.Mitre:
                    lineJoin = LineJoin.Miter;
                    break;
            }
            return lineJoin;
        }

        /// <summary>
        /// Applies a sub-path's brightness letter to a fill. Letters are checked in the order H, I,
        /// J, K, and the first one present gives -0.4, -0.2, 0.4 or 0.2. Solid, gradient and hatch
        /// colours are recomputed through EffectMath.TransLuminance, while texture fills only
        /// record the value in svgLuminance.
        /// </summary>
        private FillParam SvgPathConvert(FillParam fillInfo, string splitSvgPath)
        {
            float light = 0;
            if (splitSvgPath.IndexOf("H") > 0) //背光
            {
                light = -0.4f;
            }
            else if (splitSvgPath.IndexOf("I") > 0) //变暗
            {
                light = -0.2f;
            }
            else if (splitSvgPath.IndexOf("J") > 0) //加亮
            {
                light = 0.4f;
            }
            else if (splitSvgPath.IndexOf("K") > 0) //变亮
            {
                light = 0.2f;
            }
            if (light != 0)
            {
                switch (fillInfo.fillType)
                {
                    case FillType.Solid:
                        fillInfo.solidFillParam.solidColor = EffectMath.TransLuminance(fillInfo.solidFillParam.solidColor, light);
                        break;
                    case FillType.Gradient:
                        var proList = fillInfo.gradientFillParam.gradientPropList;
                        // A new stop list is built instead of editing the existing one, keeping
                        // each position and replacing its colour.
                        List<GradientProp> gradientPropList = new List<GradientProp>();
                        for (int i = 0; i < proList.Count; i++)
                        {
                            var prop = EffectMath.TransLuminance(proList[i].colorInfo, light);
                            GradientProp gpro = new GradientProp()
                            {
                                position = proList[i].position,
                                colorInfo = prop,
                            };
                            gradientPropList.Add(gpro);
                        }
                        fillInfo.gradientFillParam.gradientPropList = gradientPropList;
                        break;
                    case FillType.Hatch:
                        fillInfo.hatchFillParam.foreColorInfo = EffectMath.TransLuminance(fillInfo.hatchFillParam.foreColorInfo, light);
                        fillInfo.hatchFillParam.backColorInfo = EffectMath.TransLuminance(fillInfo.hatchFillParam.backColorInfo, light);
                        break;
                    case FillType.Texture:
                        fillInfo.textureFillParam.imageEffect.svgLuminance = light;
                        break;
                }
            }
            return fillInfo;
        }
    }
}
