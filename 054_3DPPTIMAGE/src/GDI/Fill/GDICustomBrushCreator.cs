/*
 * Builds GDI+ texture brushes that paint a gradient spreading outward from an inner rectangle,
 * either as four straight bands or as rings of growing ellipses. Both public builders draw into a
 * temporary Bitmap, wrap it in a TextureBrush, dispose the bitmap, and catch and log exceptions.
 * On failure the rectangle builder returns null, while the ellipse builder returns a brush over
 * whatever it had painted. Colors come from a ColorBlend: the band brush passes it to
 * LinearGradientBrush through GetLineBrush, and the ellipse brush samples it through GetColor,
 * which requires Positions to start at 0 and end at 1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Debug = UnityEngine.Debug;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using UnityEngine;

namespace _3DPPT_IMAGE.GDI.Fill
{
    class GDICustomBrushCreator
    {
        /// <summary>
        /// Returns null when either size truncates to zero or below. title is the inner rectangle,
        /// and the area between it and the image border is split into up to four trapezoids.
        /// </summary>
        public static TextureBrush CreateRectGradientBrush(SizeF size, Rect title, ColorBlend colorBlend)
        {
            int width = (int)size.Width;
            int height = (int)size.Height;
            if (width <= 0 || height <= 0)
            {
                return null;
            }
            PointF titleLT = new PointF((int)title.x, (int)title.y);
            PointF titleRT = new PointF((int)(title.x + title.width), (int)title.y);
            PointF titleLB = new PointF((int)title.x, (int)(title.y + title.height));
            PointF titleRB = new PointF((int)(title.x + title.width), (int)(title.y + title.height));

            TextureBrush textureBrush = null;
            try
            {
                Bitmap image = new Bitmap(width, height);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    LinearGradientBrush lineBrush;

                    // Each band is drawn only if there is room on that side, which also keeps
                    // every gradient rectangle's width and height above zero. Angles 180, -90, 0
                    // and 90 point the gradients left, up, right and down, away from the inner
                    // rectangle, and each gradient spans the gap from the inner edge to the
                    // border.
                    int l = (int)title.x;
                    if (l > 0)
                    {
                        using (lineBrush = GetLineBrush(new PointF(l, height), PointF.Empty, colorBlend, 180))
                        {
                            graphics.FillPolygon(lineBrush, new PointF[] { titleLT, titleLB, new PointF(0, height), PointF.Empty });
                        }
                    }
                    int t = (int)title.y;
                    if (t > 0)
                    {
                        using (lineBrush = GetLineBrush(new PointF(0, t), new PointF(width, 0), colorBlend, -90))
                        {
                            graphics.FillPolygon(lineBrush, new PointF[] { titleLT, titleRT, new PointF(width, 0), PointF.Empty });
                        }
                    }

                    l = (int)(title.x + title.width);
                    if (l < width)
                    {
                        using (lineBrush = GetLineBrush(new PointF(l, 0), new PointF(width, height), colorBlend, 0))
                        {
                            graphics.FillPolygon(lineBrush, new PointF[] { titleRT, titleRB, new PointF(width, height), new PointF(width, 0) });
                        }
                    }
                    t = (int)(((int)title.y) + ((int)title.height));
                    if (t < height)
                    {
                        using (lineBrush = GetLineBrush(new Point(0, t), new Point(width, height), colorBlend, 90))
                        {
                            graphics.FillPolygon(lineBrush, new PointF[] { titleLB, titleRB, new PointF(width, height), new PointF(0, height) });
                        }
                    }
                    // The inner rectangle gets the first blend color and is grown by one pixel on
                    // each side so it overlaps the band edges.
                    graphics.FillRectangle(new SolidBrush(colorBlend.Colors[0]), new RectangleF(title.x - 1, title.y - 1, title.width + 2, title.height + 2));
                    // The brush is made while the Graphics is still open, and an exception before
                    // this line leaves textureBrush null.
                    textureBrush = new TextureBrush(image);
                }
                image.Dispose();
            }
            catch (Exception e)
            {
                Log.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", "CustomBrushCreator", "CreateRectGradientBrush", e);
            }
            return textureBrush;
        }

        /// <summary>
        /// Start and end colors are placeholders; assigning InterpolationColors replaces them with
        /// the full multi-stop blend.
        /// </summary>
        private static LinearGradientBrush GetLineBrush(PointF point1, PointF point2, ColorBlend colorBlend, float angle)
        {
            LinearGradientBrush lineBrush = new LinearGradientBrush(
                new RectangleF(point1.X, point1.Y, Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)), Color.Empty, Color.Empty, angle);
            lineBrush.InterpolationColors = colorBlend;
            return lineBrush;
        }

        /// <summary>
        /// Renders at half resolution: the size and the source rectangle are halved, and the
        /// finished brush is scaled by 2 to cover the original size. Rings grow from an ellipse
        /// around the source rectangle to one around the union of the source and the canvas. Each
        /// pixel takes the blend color of the first ring size found to contain it.
        /// </summary>
        public static TextureBrush CreateEllipseGradientBrush(SizeF size, Rect sourceRect, ColorBlend colorBlend)
        {
            float scaleChangeRatioP1 = 2;
            SizeF originSize = size;
            size = new SizeF()
            {
                Width = originSize.Width / scaleChangeRatioP1,
                Height = originSize.Height / scaleChangeRatioP1,
            };

            RectangleF originRect = new RectangleF(sourceRect.x, sourceRect.y, sourceRect.width, sourceRect.height);
            RectangleF srcRect = new RectangleF()
            {
                X = originRect.X / scaleChangeRatioP1,
                Y = originRect.Y / scaleChangeRatioP1,
                Width = originRect.Width / scaleChangeRatioP1,
                Height = originRect.Height / scaleChangeRatioP1
            };
            // totalRect is the canvas extended to include any part of the source lying outside it.
            // Horizontal semi-axes are width / sqrt(3), and vertical ones equal the full height.
            RectangleF totalRect = RectangleF.Union(srcRect, new RectangleF(0, 0, size.Width, size.Height));
            float srcCenterX = srcRect.X + srcRect.Width / 2;
            float srcCenterY = srcRect.Y + srcRect.Height / 2;
            Ellipse srcEllipse = new Ellipse(srcCenterX, srcCenterY, srcRect.Width / Mathf.Sqrt(3), srcRect.Height);
            Ellipse totalEllipse = new Ellipse(totalRect.X + totalRect.Width / 2, totalRect.Y + totalRect.Height / 2, totalRect.Width / Mathf.Sqrt(3), totalRect.Height);
            float totalWidth = totalRect.Width;
            float totalHeight = totalRect.Height;
            float totalA = totalWidth / Mathf.Sqrt(3);
            float totalB = totalHeight;

            float percX, percY;
            if (totalWidth == srcRect.Width)
            {
                percX = 0;
            }
            else
            {
                // percX is 0.5 minus the source's relative position in the spare width: flush left
                // gives 0.5, centered gives 0 and flush right gives -0.5. Ring centers shift by
                // the growth times this factor, so rings expand toward the side with more room.
                // Equal widths mean no spare room and no shift.
                float cL = Mathf.Clamp(srcRect.X / (totalWidth - srcRect.Width), 0, 1);
                float cR = 1 - cL;
                percX = (cR - cL) / 2;
            }
            if (totalHeight == srcRect.Height)
            {
                percY = 0;
            }
            else
            {
                float cT = Mathf.Clamp(srcRect.Y / (totalHeight - srcRect.Height), 0, 1);
                float cB = 1 - cT;
                percY = (cB - cT) / 2;
            }

            float cutX = totalB - srcEllipse.B;
            float cutY = totalA - srcEllipse.A;
            float deltaW = totalWidth - srcRect.Width;
            float deltaH = totalHeight - srcRect.Height;
            // k compares vertical to horizontal growth and decides which axis drives the per-pixel
            // search.
            float k = deltaH / deltaW;

            List<Ellipse> ellipses = new List<Ellipse>();
            ellipses.Add(srcEllipse);
            // The ring count is the larger integer square root of the two growths. For example,
            // deltaW 100 and deltaH 36 give 10 rings after the source ellipse, and ring i uses
            // blend position i/count.
            float count = Math.Max((int)Mathf.Sqrt(deltaW), (int)Mathf.Sqrt(deltaH));
            for (int i = 1; i <= count; i++)
            {
                float r = i / count;
                float curA = srcEllipse.A + (totalEllipse.A - srcEllipse.A) * r;
                float curB = srcEllipse.B + (totalEllipse.B - srcEllipse.B) * r;
                float curX = srcEllipse.CenterX + (curA - srcEllipse.A) * Mathf.Sqrt(3) * percX;
                float curY = srcEllipse.CenterY + (curB - srcEllipse.B) * percY;
                Ellipse ellipse = new Ellipse(curX, curY, curA, curB);
                ellipse.color = GetColor(r, colorBlend);
                ellipses.Add(ellipse);
            }

            // count now includes the source ellipse, so with that example cRatio is 100/11, about
            // 9.1.
            count = ellipses.Count;
            float cRatio;
            if (k < 1)
            {
                cRatio = deltaW / count;
            }
            else
            {
                cRatio = deltaH / count;

            }

            float sqrt_3 = Mathf.Sqrt(3);
            int imageWidth = (int)size.Width;
            int imageHeight = (int)size.Height;
            Bitmap bitmap = new Bitmap(imageWidth, imageHeight);

            try
            {
                for (int i = 0; i < imageWidth; i++)
                {
                    float x = i - srcEllipse.CenterX;
                    for (int j = 0; j < imageHeight; j++)
                    {
                        Ellipse min;
                        Ellipse max;
                        // OutEllipse fills min and max from the ring list for this pixel. A null
                        // min paints the first blend color; a null max throws, and the catch below
                        // then stops painting the rest of the image.
                        Ellipse.OutEllipse(ellipses, i, j, out min, out max);
                        if (min == null)
                        {
                            Color failColor = colorBlend.Colors[0];
                            bitmap.SetPixel(i, j, failColor);
                            continue;
                        }
                        if (max == null)
                        {
                            throw new Exception(string.Format("Not Find Ellipse Contain x:{0},y{1}", i, j));
                        }

                        float y = j - srcEllipse.CenterY;
                        bool find = false;
                        // The search steps from min's size to max's in steps of (max - min) /
                        // cRatio. For each candidate, the driving semi-axis grows by p, the other
                        // by p*k (or p/k), and the center shifts by the growth times percX or
                        // percY. A cheap bounding-box test runs before the ellipse equation. The
                        // first match gives blend position p / deltaW (or p / deltaH).
                        if (k < 1)
                        {
                            float step = (max.width - min.width) / cRatio;
                            for (float cA = min.width; cA <= max.width; cA += step)
                            {
                                float p = cA - srcEllipse.width;
                                float rx = cA / sqrt_3;
                                float cx = x - p * percX;
                                if (cx > rx || cx < -rx)
                                {
                                    continue;
                                }
                                float b = p * k;
                                float ry = b + srcRect.Height;
                                float cy = y - b * percY;
                                if (cy > ry || cy < -ry)
                                {
                                    continue;
                                }
                                if (cx * cx / (rx * rx) + cy * cy / (ry * ry) <= 1)
                                {
                                    float r = p / deltaW;
                                    Color findColor = GetColor(r, colorBlend);
                                    bitmap.SetPixel(i, j, findColor);
                                    find = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            float step = (max.height - min.height) / cRatio;
                            for (float cB = min.height; cB <= max.height; cB += step)
                            {
                                float p = cB - srcEllipse.height;
                                float ry = cB;
                                float cy = y - p * percY;
                                if (cy > ry || cy < -ry)
                                {
                                    continue;
                                }
                                float a = p / k;
                                float rx = (a + srcRect.Width) / sqrt_3;
                                float cx = x - a * percX;
                                if (cx > rx || cx < -rx)
                                {
                                    continue;
                                }
                                if (cx * cx / (rx * rx) + cy * cy / (ry * ry) <= 1)
                                {
                                    float r = p / deltaH;
                                    Color findColor = GetColor(r, colorBlend);
                                    bitmap.SetPixel(i, j, findColor);
                                    find = true;
                                    break;
                                }
                            }
                        }
                        // No candidate matched, so the outer ring's stored color is used.
                        if (!find)
                        {
                            bitmap.SetPixel(i, j, max.color);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} Info:{2}", "CustomBrushCreator", "CreateEllipseGradientBrush", e);
            }
            // The brush is built even after a caught exception, over the partly painted bitmap;
            // ScaleTransform doubles it back to the requested size.
            TextureBrush textureBrush = new TextureBrush(bitmap);
            textureBrush.ScaleTransform(scaleChangeRatioP1, scaleChangeRatioP1);
            bitmap.Dispose();
            return textureBrush;
        }
        /// <summary>
        /// Throws unless positions begin at 0 and end at 1 and value lies in [0, 1]. The loop
        /// returns colors[i] once value is no more than 0.0001 past positions[i]. Otherwise, if
        /// value is before the next stop, it interpolates each ARGB channel toward colors[i + 1]
        /// with truncation. For example, positions {0, 1} from black to white at 0.25 give 0 +
        /// (int)(0.25*255) = 63 per channel. positions[i + 1] is never read at the last index,
        /// because value ≤ 1 returns there.
        /// </summary>
        private static Color GetColor(float value, ColorBlend colorBlend)
        {
            float[] positions = colorBlend.Positions;
            Color[] colors = colorBlend.Colors;
            if (positions[0] != 0 || positions[positions.Length - 1] != 1)
            {
                throw new Exception("Position args Exception");
            }
            if (value < 0 || value > 1)
            {
                throw new Exception("value args Exception");
            }

            for (int i = 0; i < positions.Length; i++)
            {
                float curPos = positions[i];
                float offset = value - curPos;
                if (offset <= 0.0001f)
                {
                    return colors[i];
                }
                else if (offset > 0.0001f)
                {
                    float nextPos = positions[i + 1];
                    if (value < nextPos)
                    {
                        Color preColor = colors[i];
                        byte preR = preColor.R;
                        byte preG = preColor.G;
                        byte preB = preColor.B;
                        byte preA = preColor.A;
                        Color nextColor = colors[i + 1];
                        byte nextR = nextColor.R;
                        byte nextG = nextColor.G;
                        byte nextB = nextColor.B;
                        byte nextA = nextColor.A;

                        float percentage = offset / (nextPos - curPos);
                        int resR = preR + (int)(percentage * (nextR - preR));
                        int resG = preG + (int)(percentage * (nextG - preG));
                        int resB = preB + (int)(percentage * (nextB - preB));
                        int resA = preA + (int)(percentage * (nextA - preA));
                        return Color.FromArgb(resA, resR, resG, resB);
                    }
                }

            }
            throw new Exception(value.ToString());
        }
    }
}
