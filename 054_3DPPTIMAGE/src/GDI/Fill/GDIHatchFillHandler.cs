/*
 * Fills a bitmap of the requested size with a GDI+ hatch pattern and converts it to a Unity
 * Texture2D through DrawToBGRATex2D. Foreground and background colors are built from their ARGB
 * components. The Pattern value is cast straight to HatchStyle, so their numeric values must
 * match.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using _3DPPT_IMAGE.GDIImage;
using UnityEngine;
using PriviZo.DataProvider.BaseData.Fill;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;


namespace _3DPPT_IMAGE.GDI.Fill
{
    internal class GDIHatchFillHandler
    {
        public static Texture2D GetHatchTexture(PatternFillData param, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                Rectangle rect = new Rectangle(0, 0, width, height);
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {

                    // The brush is disposed before the texture is made, and the bitmap only after
                    // the texture has been read from it.
                    using (HatchBrush brush = GetBrush(param))
                    {
                        if (brush != null)
                        {
                            graphic.FillRectangle(brush, rect);
                        }
                    }
                }
                return bitmap.DrawToBGRATex2D();
            }
        }
        private static HatchBrush GetBrush(PatternFillData param)
        {
            Color foreColor = Color.FromArgb(param.foreground.a, param.foreground.r, param.foreground.g, param.foreground.b);
            Color backColor = Color.FromArgb(param.background.a, param.background.r, param.background.g, param.background.b);
            return new HatchBrush(ConvertHatchStyle(param.pattern), foreColor, backColor);
        }


        private static System.Drawing.Drawing2D.HatchStyle ConvertHatchStyle(Pattern hatch)
        {
            System.Drawing.Drawing2D.HatchStyle style = (System.Drawing.Drawing2D.HatchStyle)hatch;
            return style;
        }
    }

}
