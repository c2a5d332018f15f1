/*
 * Rasterizes any image GDI+ can draw, vector images included, by drawing it stretched into a new
 * bitmap of the requested size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PriviZo.PPTParseRender
{
    class GDIImageFormatConverter : IImageFormatHandler
    {
        public PImage Vector2Bitmap(PImage image, int drawWidth, int drawHeight)
        {
            // Null input or a non-positive size is logged, and the input is returned as it is.
            if (image == null || drawWidth <= 0 || drawHeight <= 0)
            {
                PLog.LogErrorFormat("Vector2Bitmap Error:DrawSize:{0}", drawWidth + "," + drawHeight);
                return image;
            }
            Bitmap bitmap = new Bitmap(drawWidth, drawHeight);
            try
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.DrawImage(image.GdiImage, 0, 0, drawWidth, drawHeight);
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:GDIImageFormatConverter Func:Vector2Bitmap DrawSize:{0} Info:{1}", drawWidth + "," + drawHeight, e);
                bitmap.Dispose();
                // A drawing failure yields a 2×2 opaque white image instead. The input image is
                // never disposed here.
                return PImage.FromColor(PColor.FromArgb(255, 255, 255, 255), 2, 2);
            }
            return PImage.FromGDIImage(bitmap);
        }
    }
}
