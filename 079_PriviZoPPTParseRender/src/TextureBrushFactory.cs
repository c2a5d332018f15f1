/*
 * Builds a TextureBrush for a picture fill, either stretched once over the target box or tiled
 * across it. Both paths load the image from param.imagePath, rasterize vector images at the target
 * size and convert CMYK bitmaps to RGB. They apply the image effect and transparency, create the
 * brush, then dispose the working image. Stretching uses the inset fractions in the brush
 * transform. Tiling combines the fill scale, a DPI correction, an alignment shift and a wrap mode
 * taken from the mirror flags.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using UnityEngine;
using WrapMode = System.Drawing.Drawing2D.WrapMode;

namespace PriviZo.PPTParseRender
{
    internal class TextureBrushFactory
    {
        public static TextureBrush GetBrush(TextureFillParam param, int width, int height)
        {
            TextureBrush brush = null;

            // RepeatType.None and any value without a case return null.
            switch (param.repeat)
            {
                case RepeatType.None:
                    break;
                case RepeatType.Repeat:
                    brush = CreateRepeatBrush(param, width, height);
                    break;
                case RepeatType.Stretch:
                    brush = CreateStretchBrush(param, width, height);
                    break;
            }

            return brush;
        }

        //创建铺满画刷
        private static TextureBrush CreateStretchBrush(TextureFillParam param, int width, int height)
        {
            // Offsets are fractions of the box. A left+right or top+bottom sum above 1 leaves no
            // room and returns null; a sum of exactly 1 passes and gives a zero scale on that
            // axis.
            if (param.offsetLeft + param.offsetRight > 1 || param.offsetTop + param.offsetBottom > 1)
            {
                return null;
            }

            PImage image = PImage.FromFile(param.imagePath);
            PImage tempImage;
            //将矢量图转换成位图
            if (!image.IsBitmap)
            {
                tempImage = PImageAdapter.ImageFormatHandler.Vector2Bitmap(image,
                    width, height);
                image.Dispose();
            }
            else
            {
                if (PImageAdapter.ColorSpaceHandler.GetColorSpace(image) == ColorSpaceType.CMYK)
                {
                    tempImage = PImageAdapter.ColorSpaceHandler.CMYK2RGB(image, true);
                    // CMYK2RGB returns its input when it skips or fails the conversion. The
                    // original is therefore disposed here only when a different image came back.
                    if (tempImage != image)
                    {
                        image.Dispose();
                    }
                }
                else
                {
                    tempImage = image;
                }
            }
            // With no working image there is nothing to draw, so no brush is made.
            if (tempImage == null)
            {
                return null;
            }
            PImageAdapter.ImageColorEditor.AddEffect(tempImage, param.imageEffect);
            PImageAdapter.ImageColorEditor.TransparentImage(tempImage, param.bitmapTransparency);
            // Clamp stops the image repeating outside its scaled area.
            TextureBrush brush = new TextureBrush(tempImage.GdiImage, System.Drawing.Drawing2D.WrapMode.Clamp);

            //梯度变换
            brush.ScaleTransform((float)width / tempImage.Width, (float)height / tempImage.Height, MatrixOrder.Append);
            // With Append, the image is first fitted to the box, then shrunk by the insets, then
            // shifted. For a 200×100 image in a 400×300 box, left and right 0.1, top 0 and bottom
            // 0.2: scale (2, 3) times (0.8, 0.8) gives (1.6, 2.4). The 320×240 result is then
            // moved by (40, 0), covering x 40–360 and y 0–240.
            brush.ScaleTransform(1 - param.offsetLeft - param.offsetRight, 1 - param.offsetTop - param.offsetBottom, MatrixOrder.Append);
            brush.TranslateTransform(param.offsetLeft * width, param.offsetTop * height, MatrixOrder.Append);

            tempImage.Dispose();

            return brush;
        }

        //创建平铺画刷
        private static TextureBrush CreateRepeatBrush(TextureFillParam param, int width, int height)
        {
            TextureBrush brush = null;
            PImage image = PImage.FromFile(param.imagePath);
            PImage tempImage;
            //将矢量图转换成位图
            if (!image.IsBitmap)
            {
                tempImage = PImageAdapter.ImageFormatHandler.Vector2Bitmap(image,
                    width, height);

                image.Dispose();
            }
            else
            {
                if (PImageAdapter.ColorSpaceHandler.GetColorSpace(image) == ColorSpaceType.CMYK)
                {
                    tempImage = PImageAdapter.ColorSpaceHandler.CMYK2RGB(image, true);
                    if (tempImage != image)
                    {
                        image.Dispose();
                    }
                }
                else
                {
                    tempImage = image;
                }
            }

            if (tempImage != null)
            {
                // A zero scale counts as unset and becomes 1.
                float scaleX = (param.scaleX == 0 ? 1 : param.scaleX);
                float scaleY = (param.scaleY == 0 ? 1 : param.scaleY);

                // The DPI correction depends on format. Jpg at 96×96 dpi is scaled by 0.75
                // (72/96), and Jpeg values get no correction. Other formats use 96/dpi when either
                // axis is 96 and 72/dpi otherwise: 300 dpi gives 0.24, and 96×150 gives 1 and
                // 0.64.
                PImageFormat format = (PImageFormat)_3DPPT_IMAGE.ImageInfoReader.GetImageFormat(param.imagePath);
                if (format == PImageFormat.Jpg)
                {
                    Vector2 dpi = tempImage.Dpi;
                    if (dpi.x == 96 && dpi.y == 96)
                    {
                        scaleX *= 72f / dpi.x;
                        scaleY *= 72f / dpi.y;
                    }
                }
                else if (format != PImageFormat.Jpeg)
                {
                    Vector2 dpi = tempImage.Dpi;
                    if (dpi.x == 96 || dpi.y == 96)
                    {
                        scaleX *= 96f / dpi.x;
                        scaleY *= 96 / dpi.y;
                    }
                    else
                    {
                        scaleX *= 72f / dpi.x;
                        scaleY *= 72f / dpi.y;
                    }
                }
                // Effects and transparency change the working image in place before it becomes the
                // brush texture.
                PImageAdapter.ImageColorEditor.AddEffect(tempImage, param.imageEffect);
                PImageAdapter.ImageColorEditor.TransparentImage(tempImage, param.bitmapTransparency);

                //根据原点计算偏移量
                Vector2 align = ConvertAlignToTranslate(param.align, width, height, tempImage.Width * scaleX, tempImage.Height * scaleY);

                //切换坐标系 以画板原点映射到图片左上原点
                Matrix matrix = new Matrix();
                //缩放
                matrix.Scale(scaleX, scaleY, MatrixOrder.Append);
                //偏移
                matrix.Translate(param.offsetX - align.x, param.offsetY - align.y, MatrixOrder.Append);

                // The matrix built above scales the tile, then moves it by the fill offset minus
                // the alignment shift. Append applies the translation after the scale, so both
                // offsets are in box pixels, and the alignment already uses the scaled tile size.
                brush = new TextureBrush(tempImage.GdiImage, ConvertWrapMode(param.mirrorInfo));
                // Brush transform is combined with the matrix, which is disposed right after
                // because the brush no longer needs it.
                brush.MultiplyTransform(matrix);
                matrix.Dispose();
                tempImage.Dispose();
            }
            return brush;
        }


        /// <summary>
        /// Both mirror flags give TileFlipXY, horizontal only gives TileFlipX, vertical only gives
        /// TileFlipY and neither gives plain Tile.
        /// </summary>
        static WrapMode ConvertWrapMode(MirrorInfo mirror)
        {
            WrapMode wrapMode = WrapMode.Tile;
            if (mirror.horizontal)
            {
                if (mirror.vertical)
                {
                    wrapMode = WrapMode.TileFlipXY;
                }
                else
                {
                    wrapMode = WrapMode.TileFlipX;
                }
            }
            else
            {
                if (mirror.vertical)
                {
                    wrapMode = WrapMode.TileFlipY;
                }
                else
                {
                    wrapMode = WrapMode.Tile;
                }
            }
            return wrapMode;
        }

        /// <summary>
        /// Returns how far the first tile's corner lies left of or above the box origin for the
        /// chosen anchor; the caller subtracts this value. When the box is larger than the tile, %
        /// reduces the value. In C# the remainder keeps the dividend's sign, so the shift stays
        /// within one tile.
        /// </summary>
        static Vector2 ConvertAlignToTranslate(Align align, float totalWidth, float totalHeight, float imageWidth, float imageHeight)
        {
            float x = 0, y = 0;
            switch (align)
            {
                case Align.LeftTop:
                    x = y = 0;
                    break;
                case Align.Top:
                    x = (imageWidth - totalWidth) / 2;
                    if(totalWidth> imageWidth)
                    {
                        x %= imageWidth;
                    }
                    y = 0;
                    break;
                case Align.RightTop:
                    if (totalWidth > imageWidth)
                    {
                        // Example with a 500-wide box and a 200-wide tile: −500 % 200 = −100, so
                        // the caller shifts by +100 and the tile at 300 ends exactly at the right
                        // edge 500. For a 100-wide box, x = 100 and the tile moves left 100, so
                        // its right edge meets 100.
                        x = -totalWidth % imageWidth;
                    }
                    else
                    {
                        x = imageWidth - totalWidth;
                    }
                    y = 0;
                    break;
                case Align.Left:
                    x = 0;
                    y = (imageHeight - totalHeight) / 2;
                    if(totalHeight > imageHeight)
                    {
                        y %= imageHeight;
                    }
                    break;
                case Align.Center:
                    // Example with a 500-wide box and a 200-wide tile: x = (200 − 500) / 2 = −150,
                    // and −150 % 200 = −150. The caller shifts by +150, so one tile spans 150–350
                    // around the box center at 250.
                    x = (imageWidth - totalWidth) / 2;
                    y = (imageHeight - totalHeight) / 2;
                    if(totalWidth > imageWidth)
                    {
                        x %= imageWidth;
                        y %= imageHeight;
                    }
                    break;
                case Align.Right:
                    y = (imageHeight - totalHeight) / 2;
                    if (totalWidth> imageWidth)
                    {
                        x =  - totalWidth % imageWidth;
                        y %= imageHeight;
                    }
                    else
                    {
                        x = imageWidth - totalWidth;
                    }
                    break;
                case Align.LeftBottom:
                    x = 0;
                    if (totalHeight > imageHeight)
                    {
                        // This is the vertical counterpart of the right-edge case: the bottom of a
                        // tile is lined up with the bottom of the box.
                        y = - totalHeight % imageHeight;
                    }
                    else
                    {
                        y = imageHeight - totalHeight;
                    }
                    break;
                case Align.Bottom:
                    x = (imageWidth - totalWidth) / 2;
                    if (totalWidth > imageWidth)
                    {
                        x %= imageWidth;
                        y = -totalHeight % imageHeight;
                    }
                    else
                    {
                        y = imageHeight - totalHeight;
                    }
                    break;
                case Align.RightBottom:
                    if (totalWidth > imageWidth)
                    {
                        x = -totalWidth % imageWidth;
                        y = -totalHeight % imageHeight;
                    }
                    else
                    {
                        x = imageWidth - totalWidth;
                        y = imageHeight - totalHeight;
                    }
                    break;
            }
            return new Vector2(x, y);
        }
    }
}
