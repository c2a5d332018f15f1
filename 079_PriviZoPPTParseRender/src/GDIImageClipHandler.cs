/*
 * Crops images with GDI+. ClipImageByRect trims the given margins off each side of the source
 * bitmap and returns a new image. ClipImageByPath is not supported and throws.
 */
using System;
using System.Drawing;

namespace PriviZo.PPTParseRender
{
    class GDIImageClipHandler : IImageClipHandler
    {
        public PImage ClipImageByRect(PImage oriBitmap, RectClipParam clipShape)
        {
            PImage image = oriBitmap;
            if (oriBitmap != null)
            {
                try
                {
                    // Left, Right, Top and Bottom are margins trimmed from the edges. A 100×80
                    // image with Left 10 and Right 20 keeps a width of 70.
                    int drawWidth = (int)(oriBitmap.Width - clipShape.Left - clipShape.Right);
                    int drawHeight = (int)(oriBitmap.Height - clipShape.Top - clipShape.Bottom);
                    // If the margins leave no positive area, the source image is returned
                    // untouched.
                    if (drawWidth > 0 && drawHeight > 0)
                    {
                        RectangleF cloneRect = new RectangleF(clipShape.Left, clipShape.Top, drawWidth, drawHeight);
                        Bitmap newBitmap = new Bitmap(drawWidth, drawHeight);
                        using (Graphics graphics = Graphics.FromImage(newBitmap))
                        {
                            graphics.DrawImage(oriBitmap.GdiImage, new RectangleF(0, 0, drawWidth, drawHeight), cloneRect, GraphicsUnit.Pixel);
                        }
                        image = PImage.FromGDIImage(newBitmap);
                        // On success the source is disposed, so callers must use only the returned
                        // image from here on.
                        oriBitmap.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // On failure the source is returned as it is, not disposed.
                    image = oriBitmap;
                    PLog.LogErrorFormat("## Uni Error ## Cls:GDIImageClipHandler Func:ClipImageByRect clipShape:{0} Info:{1}", clipShape, e);
                }
            }
            return image;
        }

        public PImage ClipImageByPath(PImage oriBitmap, PathClipParam clipShape)
        {
            throw new NotSupportedException();
        }
    }
}
