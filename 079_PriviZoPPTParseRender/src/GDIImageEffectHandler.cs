/*
 * Builds a shadow image for a picture file. In a PNG, every pixel is recoloured to the shadow
 * colour and its alpha is scaled by the shadow's alpha, which keeps the picture's outline. Other
 * formats, and PNGs with no pixel below full opacity, get a plain 2 by 2 image of the shadow
 * colour.
 */
using UnityEngine;
using System.Drawing;
using System.Drawing.Imaging;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// 图片特效处理
    /// </summary>
    internal class GDIImageEffectHandler : IImageEffectHandler
    {
        /// <summary>
        /// 添加阴影
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="shadowColor"></param>
        /// <returns></returns>
        public unsafe PImage AddShadow(string filePath, PColor shadowColor)
        {
            bool isTrans = false;
            // The format is read from the file itself before the file is opened as a Bitmap.
            if ((PImageFormat)_3DPPT_IMAGE.ImageInfoReader.GetImageFormat(filePath) == PImageFormat.Png)
            {
                var bitmap = new Bitmap(filePath);
                var width = bitmap.Width;
                var height = bitmap.Height;
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                int len = width * height;
                byte* ptr = (byte*)(void*)(data.Scan0);
                for (int i = 0; i < len; i++)
                {
                    ptr[0] = shadowColor.b;
                    ptr[1] = shadowColor.g;
                    ptr[2] = shadowColor.r;
                    byte a = ptr[3];
                    // A pixel below full opacity keeps its relative transparency: alpha 128 with
                    // shadow alpha 200 becomes 128*200/255 = 100. Fully opaque pixels take the
                    // shadow alpha directly.
                    if (a < 255)
                    {
                        ptr[3] = (byte)(a * shadowColor.a / 255);
                        isTrans = true;
                    }
                    else
                    {
                        ptr[3] = shadowColor.a;
                    }
                    ptr += 4;
                }
                bitmap.UnlockBits(data);
                // With every pixel opaque, the outline is a full rectangle, so the bitmap is
                // disposed and a solid 2 by 2 image is returned instead.
                if (!isTrans)
                {
                    bitmap.Dispose();
                    return PImage.FromColor(shadowColor, 2, 2);
                }
                else
                {
                    return PImage.FromGDIImage(bitmap);
                }
            }
            else
            {
                return PImage.FromColor(shadowColor, 2, 2);
            }
        }
    }
}
