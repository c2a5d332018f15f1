/*
 * Turns texture fill settings into a Unity Texture2D by filling a bitmap of the target size with a
 * GDI+ TextureBrush loaded from an image file. The tile flag chooses between stretching the image
 * into the area, inset by fractional offsets, and repeating it with scale, offset, alignment and
 * mirroring. Images that are not bitmaps are first rasterized to the target size through
 * GDIImageConvert.DrawToBitmap. Transparency is applied as an alpha multiplier at conversion time.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using _3DPPT_IMAGE.GDIImage;
using UnityEngine;
using PriviZo.DataProvider.BaseData.Fill;
using Graphics = System.Drawing.Graphics;
using WrapMode = System.Drawing.Drawing2D.WrapMode;

namespace _3DPPT_IMAGE.GDI.Fill
{
    internal class GDITextureFillHandler
    {
        public static Texture2D GetTexture(TextureFillData param, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                Rectangle rect = new Rectangle(0, 0, width, height);
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    using (Brush brush = GetBrush(param, width, height))
                    {
                        // A null brush leaves the new bitmap unpainted.
                        if (brush != null)
                        {
                            graphic.FillRectangle(brush, rect);
                        }
                    }
                }
                // A transparency of 0 gives a multiplier of 1, which takes the raw-copy path of
                // DrawToBGRATex2D; a transparency of 0.25 gives 0.75.
                float transparency = 1 - Mathf.Clamp01(param.transparency);
                return bitmap.DrawToBGRATex2D(transparency);

            }
        }
        public static TextureBrush GetBrush(TextureFillData param, int width, int height)
        {
            TextureBrush brush;
            if (param.tile)
            {
                brush = CreateRepeatBrush(param, width, height);
            }
            else
            {
                brush = CreateStretchBrush(param, width, height);
            }
            return brush;
        }
        private static TextureBrush CreateStretchBrush(TextureFillData param, int width, int height)
        {
            // Offsets are fractions of the target size. If opposite offsets sum past 1, no room is
            // left and no brush is made.
            if (param.offsetLeft + param.offsetRight > 1 || param.offsetTop + param.offsetBottom > 1)
            {
                return null;
            }
            Image image = Image.FromFile(param.filePath);
            Bitmap bitmap;
            if (image is Bitmap)
            {
                bitmap = image as Bitmap;
            }
            else
            {
                bitmap = GDIImageConvert.DrawToBitmap(image, width, height);
                image.Dispose();
            }

            TextureBrush brush = new TextureBrush(bitmap, WrapMode.Clamp);
            // The matrices are appended, so they apply in order: stretch the image to the target,
            // shrink by the remaining fraction, then move by the left and top offsets. For
            // example, width 200, image 100 and offsets 0.1 left and 0.2 right give scale 2, then
            // 0.7, so the image is 140 pixels wide starting at x 20. Clamp paints nothing outside
            // that box.
            brush.ScaleTransform(width * 1.0f / bitmap.Width, height * 1.0f / bitmap.Height, MatrixOrder.Append);
            brush.ScaleTransform(1.0f - param.offsetLeft - param.offsetRight, 1.0f - param.offsetTop - param.offsetBottom, MatrixOrder.Append);
            brush.TranslateTransform(param.offsetLeft * width, param.offsetTop * height, MatrixOrder.Append);
            bitmap.Dispose();

            return brush;
        }
        private static TextureBrush CreateRepeatBrush(TextureFillData param, int width, int height)
        {
            Image image = Image.FromFile(param.filePath);
            Bitmap bitmap;
            if (image is Bitmap)
            {
                bitmap = image as Bitmap;
            }
            else
            {
                bitmap = GDIImageConvert.DrawToBitmap(image, width, height);
                image.Dispose();
            }
            // A scale of 0 is treated as 1. Alignment is computed from the scaled tile size, and
            // its shift is subtracted from the user offset after scaling.
            float scaleX = param.scaleX == 0 ? 1 : param.scaleX;
            float scaleY = param.scaleY == 0 ? 1 : param.scaleY;
            var translate = ConvertAlignToTranslate(param.alignment, width, height, bitmap.Width * scaleX, bitmap.Height * scaleY);

            System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
            transform.Scale(scaleX, scaleY, MatrixOrder.Append);
            transform.Translate(param.offsetX - translate.x, param.offsetY - translate.y, MatrixOrder.Append);
            TextureBrush brush = new TextureBrush(bitmap, ConvertWrapMode(param.mirrorType));
            brush.MultiplyTransform(transform);
            transform.Dispose();
            bitmap.Dispose();
            return brush;
        }
        /// <summary>
        /// Mirror values not listed fall back to plain tiling.
        /// </summary>
        private static WrapMode ConvertWrapMode(MirrorType mirror)
        {
            WrapMode mode = WrapMode.Tile;
            switch (mirror)
            {
                case MirrorType.None:
                    mode = WrapMode.Tile;
                    break;
                case MirrorType.Horizontal:
                    mode = WrapMode.TileFlipX;
                    break;
                case MirrorType.Vertical:
                    mode = WrapMode.TileFlipY;
                    break;
                case MirrorType.Both:
                    mode = WrapMode.TileFlipXY;
                    break;
            }
            return mode;
        }
        /// <summary>
        /// Returns how far the tile grid is pulled back so a tile lines up with the chosen anchor.
        /// When the area is larger than a tile, the shift is reduced modulo the tile size. For
        /// example, CenterTop with area 250 and tile 100 gives x = -75, so the grid moves right by
        /// 75 and a tile spans 75 to 175. RightTop with the same sizes gives -50, so tiles end at
        /// 250. With tile 400 and area 300, CenterTop gives 50, centering the single tile.
        /// </summary>
        private static Vector2 ConvertAlignToTranslate(Alignment align, float totalWidth, float totalHeight, float imageWidth, float imageHeight)
        {
            float x = 0, y = 0;
            switch (align)
            {
                case Alignment.LeftTop:
                    x = y = 0;
                    break;
                case Alignment.CenterTop:
                    x = (imageWidth - totalWidth) / 2;
                    if (totalWidth > imageWidth)
                    {
                        x %= imageWidth;
                    }
                    y = 0;
                    break;
                case Alignment.RightTop:
                    if (totalWidth > imageWidth)
                    {
                        x = -totalWidth % imageWidth;
                    }
                    else
                    {
                        x = imageWidth - totalWidth;
                    }
                    y = 0;
                    break;
                case Alignment.LeftCenter:
                    x = 0;
                    y = (imageHeight - totalHeight) / 2;
                    if (totalHeight > imageHeight)
                    {
                        y %= imageHeight;
                    }
                    break;
                case Alignment.CenterCenter:
                    x = (imageWidth - totalWidth) / 2;
                    y = (imageHeight - totalHeight) / 2;
                    if (totalWidth > imageWidth)
                    {
                        x %= imageWidth;
                        y %= imageHeight;
                    }
                    break;
                case Alignment.RightCenter:
                    y = (imageHeight - totalHeight) / 2;
                    if (totalWidth > imageWidth)
                    {
                        x = -totalWidth % imageWidth;
                        y %= imageHeight;
                    }
                    else
                    {
                        x = imageWidth - totalWidth;
                    }
                    break;
                case Alignment.LeftBottom:
                    x = 0;
                    if (totalHeight > imageHeight)
                    {
                        y = -totalHeight % imageHeight;
                    }
                    else
                    {
                        y = imageHeight - totalHeight;
                    }
                    break;
                case Alignment.CenterBottom:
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
                case Alignment.RightBottom:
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
