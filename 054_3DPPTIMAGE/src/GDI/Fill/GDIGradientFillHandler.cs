/*
 * Turns gradient fill data into a Unity texture through System.Drawing. GetGradientTexture makes a
 * bitmap, asks GetBrush for a GDI+ brush that matches the gradient type, fills the whole bitmap
 * with it and converts the result to a BGRA Texture2D. GetBrush builds its colour blends from the
 * stop list with ToLinearBlend; PathBrush reverses them with ToPathBlend for the radial and box
 * types. If a brush cannot be built, the failure is logged and the bitmap is left unpainted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using _3DPPT_IMAGE.GDIImage;
using UnityEngine;
using PriviZo.DataProvider.BaseData.Fill;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;

namespace _3DPPT_IMAGE.GDI.Fill
{
    internal class GDIGradientFillHandler
    {
        /// <summary>
        /// Fills the whole width x height bitmap with the gradient. centerRect and the angle follow
        /// the shape (ratios of it, degrees); titleArea is in pixels of the fill.
        /// </summary>
        public static Texture2D GetGradientTexture(GradientFillData param, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                Rectangle rect = new Rectangle(0, 0, width, height);
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    using (Brush brush = GetBrush(param, width, height))
                    {
                        if (brush != null)
                        {
                            graphic.FillRectangle(brush, rect);
                        }
                    }
                }
                // The conversion must happen inside the using block, because the bitmap is
                // disposed as soon as the block ends.
                return bitmap.DrawToBGRATex2D();
            }
        }

        /// <summary>
        /// Linear: along the angle over the box. Circle: from the centre out to the farthest corner.
        /// Roll and Spread: from the centre out to the box edge. Shade and Title: the title-shadow
        /// brushes (rectangle, ellipse) around titleArea. Null when the brush cannot be made.
        /// </summary>
        private static Brush GetBrush(GradientFillData param, int width, int height)
        {
            // Checking for stops first also keeps ToLinearBlend from writing Positions[count - 1]
            // when count is 0.
            if (param.gradientStops == null || param.gradientStops.Count == 0)
            {
                return null;
            }
            try
            {
                switch (param.type)
                {
                    case GradientType.GT_Linear:
                        // Width and height are raised to at least 1 so the rectangle is never
                        // empty. The two Color.Empty ends are placeholders that
                        // InterpolationColors replaces below.
                        LinearGradientBrush linearBrush = new LinearGradientBrush(new RectangleF(0, 0, Mathf.Max(width, 1), Mathf.Max(height, 1)), Color.Empty, Color.Empty, param.angle);
                        ColorBlend linearBlend = ToLinearBlend(param.gradientStops);
                        // A blend with any translucent stop goes through Interpolation(5) before
                        // use; an opaque blend is used as it is.
                        if (linearBlend.HasAlpha())
                        {
                            linearBlend = linearBlend.Interpolation(5);
                        }
                        linearBrush.InterpolationColors = linearBlend;
                        return linearBrush;
                    case GradientType.GT_Circle:
                        // centerRect holds ratios of the shape, so width 200 and x 0.25 give
                        // centerX 50.
                        float centerX = param.centerRect.x * width;
                        float centerY = param.centerRect.y * height;
                        // For a 200x100 bitmap centred at (50,50): xEdge = max(50,150) = 150 and
                        // yEdge = 50. That gives maxR = sqrt(25000) ≈ 158.1, the distance to the
                        // corner (200,100), so the circle covers every pixel.
                        float xEdge = Math.Max(Math.Abs(centerX), Math.Abs(width - centerX));
                        float yEdge = Math.Max(Math.Abs(centerY), Math.Abs(height - centerY));
                        float maxR = Mathf.Sqrt(xEdge * xEdge + yEdge * yEdge);
                        GraphicsPath circle = new GraphicsPath();
                        circle.AddEllipse(centerX - maxR, centerY - maxR, 2 * maxR, 2 * maxR);
                        return PathBrush(circle, new PointF(centerX, centerY), param.gradientStops);
                    case GradientType.GT_Roll:
                    case GradientType.GT_Spread:
                        // Roll and Spread use the same path, the bitmap's own rectangle, with the
                        // gradient centre at the centerRect point.
                        GraphicsPath box = new GraphicsPath();
                        box.AddRectangle(new RectangleF(0, 0, width, height));
                        return PathBrush(box, new PointF(param.centerRect.x * width, param.centerRect.y * height), param.gradientStops);
                    case GradientType.GT_Shade:
                        // Shade and Title get the blend in stop order, not the reversed path
                        // blend.
                        return GDICustomBrushCreator.CreateRectGradientBrush(new SizeF(width, height), param.titleArea, ToLinearBlend(param.gradientStops));
                    case GradientType.GT_Title:
                        return GDICustomBrushCreator.CreateEllipseGradientBrush(new SizeF(width, height), param.titleArea, ToLinearBlend(param.gradientStops));
                }
            }
            catch (Exception e)
            {
                // The exception is logged and execution falls through to the null return below.
                Log.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", "GDIGradientFillHandler", "GetBrush", e);
            }
            // An unknown gradient type also ends here.
            return null;
        }

        private static PathGradientBrush PathBrush(GraphicsPath path, PointF center, List<GradientStop> stops)
        {
            // CenterPoint is set so the gradient's centre is the requested point rather than the
            // path's own centre.
            PathGradientBrush brush = new PathGradientBrush(path) { CenterPoint = center };
            ColorBlend blend = ToPathBlend(stops);
            if (blend.HasAlpha())
            {
                blend = blend.Interpolation(5);
            }
            brush.InterpolationColors = blend;
            return brush;
        }

        /// <summary>
        /// The stops in order, the first moved to 0 and the last to 1 (GDI+ blends must span 0..1).
        /// </summary>
        private static ColorBlend ToLinearBlend(List<GradientStop> stops)
        {
            int count = stops.Count;
            ColorBlend blend = new ColorBlend(count);
            for (int i = 0; i < count; i++)
            {
                blend.Positions[i] = stops[i].position;
                blend.Colors[i] = ToColor(stops[i].color);
            }
            // Stops at 0.1, 0.5 and 0.8 become 0, 0.5 and 1; the positions in between are kept.
            blend.Positions[0] = 0;
            blend.Positions[count - 1] = 1;
            return blend;
        }

        /// <summary>
        /// A path brush runs from its edge (0) to its centre (1): the stops reversed.
        /// </summary>
        private static ColorBlend ToPathBlend(List<GradientStop> stops)
        {
            ColorBlend linear = ToLinearBlend(stops);
            int count = linear.Positions.Length;
            ColorBlend blend = new ColorBlend(count);
            for (int i = 0; i < count; i++)
            {
                // Linear positions 0, 0.3, 1 with colours A, B, C become 0, 0.7, 1 with colours C,
                // B, A, so the first stop ends up at the brush centre.
                blend.Positions[i] = 1 - linear.Positions[count - i - 1];
                blend.Colors[i] = linear.Colors[count - i - 1];
            }
            return blend;
        }

        private static Color ToColor(Color32 color)
        {
            // Color32 channels are bytes, passed unchanged to FromArgb, which takes alpha first.
            return Color.FromArgb(color.a, color.r, color.g, color.b);
        }
    }
}
