/*
 * Turns a background fill description into a System.Drawing brush. Solid, hatch and gradient fills
 * are handed to their own factories, while texture brushes are built here. A null result means
 * nothing is painted: FillType.None, any type the switch does not match, and a stretched texture
 * whose fill rectangle misses the background all give null.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace PriviZo.PPTParseRender
{
    internal class BackgroundBrushFactory
    {
        /// <summary>
        /// The path is passed on only for gradient fills; the other cases ignore it.
        /// </summary>
        public static Brush GetBrush(BackgroundFillParam param, GraphicsPath path)
        {
            Brush brush = null;
            switch (param.type)
            {
                case FillType.None: break;
                case FillType.Solid:
                    brush = SolidBrushFactory.GetBrush(param.solidFillParam);
                    break;
                case FillType.Hatch:
                    brush = HatchBrushFactory.GetBrush(param.hatchFillParam);
                    break;
                case FillType.Gradient:
                    brush = GetGradientBrush(param, path);
                    break;
                case FillType.Texture:
                    brush = GetTexBrush(param);
                    break;
            }
            return brush;
        }

        private static Brush GetGradientBrush(BackgroundFillParam param, GraphicsPath path)
        {
            Brush brush = null;
            // The gradient size comes from fillRect, with each side truncated to int, so a width
            // of 120.9 becomes 120.
            brush = GradientBrushFactory.GetBrush(param.gradientFillParam, (int)param.fillRect.Size.x, (int)param.fillRect.Size.y, path);
            return brush;
        }

        private static TextureBrush GetTexBrush(BackgroundFillParam param)
        {
            TextureBrush texBrush;
            if (param.textureFillParam.repeat == RepeatType.Stretch && !param.bgRect.Intersect(param.fillRect))
            {
                texBrush = null;
            }
            else
            {
                int width = (int)param.fillRect.Width;
                int height = (int)param.fillRect.Height;
                using (Bitmap bit = new Bitmap(width, height))
                {
                    using (Graphics g = Graphics.FromImage(bit))
                    {
                        // The texture is laid out over the full background size, not the fill
                        // size, so its pattern lines up with the background as a whole.
                        var tb = TextureBrushFactory.GetBrush(param.textureFillParam, (int)param.bgRect.Width, (int)param.bgRect.Height);
                        if (tb != null)
                        {
                            // Shifting by the negative fill offset makes bitmap pixel (0,0) show
                            // background point (fillRect.X, fillRect.Y). For example, a fill at
                            // (30,40) moves the texture 30 left and 40 up.
                            tb.TranslateTransform(-param.fillRect.X, -param.fillRect.Y, MatrixOrder.Append);
                            g.FillRectangle(tb, new RectangleF(0, 0, width, height));//x,y是距离背景区域左上角的偏移
                            tb.Dispose();
                        }
                    }
                    // Clamp stops the cut-out bitmap from tiling when it is painted past its own
                    // width and height.
                    texBrush = new TextureBrush(bit, WrapMode.Clamp);
                }
            }
            return texBrush;
        }
    }
}
