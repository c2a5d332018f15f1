/*
 * Builds a GDI+ brush for a gradient fill. It picks a LinearGradientBrush, a PathGradientBrush
 * over a covering circle or over the shape outline, or an external custom brush for the two
 * title-shadow types. Stop lists are first padded to run from 0 to 1, then turned into
 * ColorBlends; path brushes get theirs reversed and mirrored. Two-stop blends get gamma
 * correction, and blends with alpha are resampled through GDIColorExtend.Interpolation before
 * assignment. Any exception yields null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using UnityEngine;
using Color = System.Drawing.Color;

namespace PriviZo.PPTParseRender
{
    //特别注意GammaCorrection开关存在一个Bug
    //LinearGradientBrush在GammaCorrection=true时工作正常
    //而PathGradientBrush在GammaCorrection=false时工作正常
    //目前统设置为true

    /// <summary>
    /// 渐变画刷factory
    /// </summary>
    internal class GradientBrushFactory
    {
        public static Brush GetBrush(GradientFillParam param, int width, int height, GraphicsPath shapePath)
        {
            Brush defaultBrush = null;
            try
            {
                switch (param.gradientType)
                {
                    case GradientType.Linear:
                        // Width and height are raised to at least 1 so a zero-size shape still
                        // gives the brush a non-empty rectangle. The Empty start and end colors
                        // are placeholders that InterpolationColors replaces below.
                        RectangleF gradientRect = new RectangleF(0, 0,  Mathf.Max(width, 1),  Mathf.Max(height, 1));
                        LinearGradientBrush linearGradientBrush = new LinearGradientBrush(gradientRect, Color.Empty, Color.Empty, param.angle);
                        ColorBlend colorBlend = ConvertLinearColorBlend(param.gradientPropList);
                        // Gamma correction is switched on only for exactly two stops; blends with
                        // more stops keep the brush's default setting.
                        if (colorBlend.Positions.Length == 2)
                        {
                            SetGammaCorrection(linearGradientBrush);
                        }

                        if (GDIColorExtend.HasAlpha(colorBlend))
                        {
                            colorBlend = GDIColorExtend.Interpolation(colorBlend, 5);
                        }
                        linearGradientBrush.InterpolationColors = colorBlend;
                        defaultBrush = linearGradientBrush;
                        break;
                    case GradientType.Radial:
                        GraphicsPath path1 = new GraphicsPath();
                        // centerRect.Left and Top are fractions of the size: Left 0.2 on width 100
                        // and Top 0.6 on height 50 give a center of (20, 30).
                        float maxR = GetMaxRadius(param.centerRect.Left * width, param.centerRect.Top * height, width, height);

                        // The circle is centered on that point with the radius to the farthest
                        // corner. The whole rectangle therefore lies inside it, and every pixel
                        // receives a blend color.
                        path1.AddEllipse(-maxR + param.centerRect.Left * width, -maxR + param.centerRect.Top * height, 2 * maxR, 2 * maxR);
                        PathGradientBrush pathGradientBrush1 = new PathGradientBrush(path1);
                        ColorBlend colorBlend1 = ConvertPathColorBlend(param.gradientPropList);
                        if (colorBlend1.Positions.Length == 2)
                        {
                            SetGammaCorrection(pathGradientBrush1);
                        }

                        if (GDIColorExtend.HasAlpha(colorBlend1))
                        {
                            colorBlend1 = GDIColorExtend.Interpolation(colorBlend1, 5);
                        }
                        pathGradientBrush1.InterpolationColors = colorBlend1;
                        defaultBrush = pathGradientBrush1;
                        break;
                    case GradientType.Rectangle:
                    case GradientType.Path:
                        GraphicsPath path2;
                        // With no shape outline, the gradient follows the full width×height
                        // rectangle. Otherwise the given path is used directly, and the center
                        // point still comes from the centerRect fractions.
                        if (shapePath == null)
                        {
                            path2 = new GraphicsPath();
                            path2.AddRectangle(new RectangleF(0, 0, width, height));
                        }
                        else
                        {
                            path2 = shapePath;
                        }
                        ColorBlend colorBlend3 = ConvertPathColorBlend(param.gradientPropList);

                        PathGradientBrush pathGradientBrush2 = new PathGradientBrush(path2) { CenterPoint = new PointF(param.centerRect.Left * width, param.centerRect.Top * height) };
                        if (colorBlend3.Positions.Length == 2)
                        {
                            SetGammaCorrection(pathGradientBrush2);
                        }

                        if (GDIColorExtend.HasAlpha(colorBlend3))
                        {
                            colorBlend3 = GDIColorExtend.Interpolation(colorBlend3, 5);
                        }

                        pathGradientBrush2.InterpolationColors = colorBlend3;
                        defaultBrush = pathGradientBrush2;
                        break;
                    case GradientType.TitleShadowRect:
                        // Both title-shadow types take the stops in their original order,
                        // unreversed, together with the title rectangle.
                        defaultBrush = _3DPPT_IMAGE.GDI.Fill.GDICustomBrushCreator.CreateRectGradientBrush(new SizeF(width, height),
                            new Rect(param.titleRect.X, param.titleRect.Y, param.titleRect.Width, param.titleRect.Height), ConvertLinearColorBlend(param.gradientPropList));
                        break;
                    case GradientType.TitleShadowEllipse:
                        defaultBrush = _3DPPT_IMAGE.GDI.Fill.GDICustomBrushCreator.CreateEllipseGradientBrush(new SizeF(width, height),
                            new Rect(param.titleRect.X, param.titleRect.Y, param.titleRect.Width, param.titleRect.Height), ConvertLinearColorBlend(param.gradientPropList));
                        break;
                }
            }
            catch (Exception ex)
            {
                defaultBrush = null;
                PLog.LogErrorFormat("Brush Created Failed:realSize:{0},ex:{1}", width + "," + height, ex);
            }


            // Null when the gradient type has no case or when brush creation threw.
            return defaultBrush;
        }

        private static ColorBlend ConvertLinearColorBlend(List<GradientProp> propList)
        {
            // Pads propList in place, so the caller's list also gains any added stops.
            CompleteGradientProp(propList);

            int count = propList.Count;
            ColorBlend colorBlend = new ColorBlend(count);
            for (int i = 0; i < count; i++)
            {
                GradientProp prop = propList[i];
                colorBlend.Positions[i] = prop.position;
                colorBlend.Colors[i] = prop.colorInfo;
            }
            return colorBlend;
        }

        private static ColorBlend ConvertPathColorBlend(List<GradientProp> propList)
        {
            CompleteGradientProp(propList);

            int count = propList.Count;
            ColorBlend colorBlend = new ColorBlend(count);
            for (int i = 0; i < count; i++)
            {
                // A PathGradientBrush blend runs from the path edge at 0 to the center at 1.
                // Reading the stops backwards and mirroring their positions puts the first stop at
                // the center: red at 0 and blue at 1 become blue at 0 and red at 1.
                GradientProp prop = propList[count - i - 1];
                colorBlend.Positions[i] = 1 - prop.position;
                colorBlend.Colors[i] = prop.colorInfo;
            }
            return colorBlend;
        }

        //超过宽、高的半径，要么优化超过渐变带
        private static float GetMaxRadius(float centerX, float centerY, float totalWidth, float totalHeight)
        {
            // Finds the distance from the center to the farthest corner. For center (20, 30) in
            // 100×50: xEdge = max(20, 80) = 80, yEdge = max(30, 20) = 30, radius = sqrt(6400 +
            // 900) ≈ 85.4.
            float xEdge = Math.Max(Math.Abs(centerX), Math.Abs(totalWidth - centerX));
            float yEdge = Math.Max(Math.Abs(centerY), Math.Abs(totalHeight - centerY));

            return Mathf.Sqrt(xEdge * xEdge + yEdge * yEdge);
        }

        //补足渐变带的0、1
        private static void CompleteGradientProp(List<GradientProp> propList)
        {
            // Lists with fewer than two entries are left unpadded.
            if (propList == null || propList.Count < 2)
            {
                return;
            }
            //优化开始
            GradientProp prop1 = propList[0];
            // InterpolationColors needs positions that begin at 0 and end at 1. A list starting at
            // 0.3 therefore gets an extra entry at the front with position 0, built from the first
            // entry and keeping its color.
            if (prop1.position > 0)
            {
                prop1.position = 0;
                propList.Insert(0, prop1);
            }

            //优化结束
            GradientProp prop2 = propList[propList.Count - 1];
            // The same padding at the end: an entry with position 1 is appended, built from the
            // last entry, when the last position is below 1.
            if (prop2.position < 1)
            {
                prop2.position = 1;
                propList.Add(prop2);
            }
        }

        //修复渐变色2色渐变偏白情况
        private static void SetGammaCorrection(Brush brush)
        {
            if (brush is LinearGradientBrush)
            {
                (brush as LinearGradientBrush).GammaCorrection = true;
            }
            else if (brush is PathGradientBrush)
            {
                // System.Drawing's PathGradientBrush has no public gamma property. The native GDI+
                // pointer is read from the non-public NativeObject property and passed to
                // GdipSetPathGradientGammaCorrection. If reflection finds no such property, the
                // error is logged and the brush is left unchanged.
                Type type = brush.GetType();
                PropertyInfo info = type.GetProperty("NativeObject", BindingFlags.Instance | BindingFlags.NonPublic);
                if (info != null)
                {
                    IntPtr pBrush = (IntPtr)info.GetValue(brush, null);
                    GDIPlus.GdipSetPathGradientGammaCorrection(pBrush, true);
                }
                else
                {
                    PLog.LogError("GradientBrushFactory.SetGammaCorrection Error,反射NativeObject属性失败，请检查System.Drawing.dll版本");
                }
            }
        }
    }
}
