/*
 * Renders fills with GDI+. Fill creates a bitmap the size of the source, paints it with a solid
 * color or with a brush from GDIBrushFactory, then draws the source on top, so the fill shows only
 * through the source's transparent parts. Generate paints a fill on its own into a new bitmap.
 * When nothing can be drawn, both methods return their input or a fallback instead. Fill disposes
 * the source only after it has been drawn into the new image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PriviZo.PPTParseRender
{
    class GDIImageFillHandler : IFillHandler
    {


        /// <summary>
        /// Fill the picture according to the parameters
        /// </summary>
        /// <param name="fillParam"></param>
        /// <returns></returns>
        public PImage Fill(PImage oriImage, FillParam fillParam)
        {

            // Null input gives null, and FillType.None returns the source untouched.
            if (oriImage == null) return null;

            if (fillParam.fillType == FillType.None) return oriImage;
            int newWidth = oriImage.Width;
            int newHeight = oriImage.Height;
            Bitmap newImage = new Bitmap(newWidth, newHeight);
            try
            {
                using (Graphics g = Graphics.FromImage(newImage))
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                    if (fillParam.fillType == FillType.Solid)
                    {
                        //Solid fill color
                        g.Clear(fillParam.solidFillParam.solidColor);
                        g.DrawImage(oriImage.GdiImage, 0, 0, newWidth, newHeight);
                        // The source is disposed only after it has been drawn, so from here on
                        // only the new image is valid.
                        oriImage.Dispose();
                    }
                    else
                    {
                        //Brush fill texture
                        using (Brush brush = GDIBrushFactory.CreateBrush(fillParam, newWidth, newHeight, null))
                        {
                            // If the factory yields no brush for this fill, the source is returned
                            // unchanged and not disposed.
                            if (brush != null)
                            {
                                RectangleF fillRect = new RectangleF(0, 0, newWidth, newHeight);
                                g.FillRectangle(brush, fillRect);
                                //Cover pictures
                                g.DrawImage(oriImage.GdiImage, 0, 0, newWidth, newHeight);
                                oriImage.Dispose();
                            }
                            else
                            {
                                return oriImage;
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // When drawing fails, the new bitmap is released and the source is returned in its
                // place.
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageFillHandler Func:Fill Info:{0}", e);
                newImage.Dispose();
                return oriImage;
            }
            return PImage.FromGDIImage(newImage);
        }
        public PImage Generate(FillParam fillParam, int width, int height)
        {
            // None and Solid skip drawing and return a 2×2 image, white or the solid color,
            // ignoring width and height.
            if (fillParam.fillType == FillType.None) return PImage.FromColor(PColor.White, 2, 2);
            if (fillParam.fillType == FillType.Solid) return PImage.FromColor(fillParam.solidFillParam.solidColor, 2, 2);
            
            Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            try
            {
                using (Brush brush = GDIBrushFactory.CreateBrush(fillParam, width, height, null))
                {
                    // With no brush, nothing is drawn and the blank bitmap is still returned.
                    if (brush != null)
                    {
                        using (Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                        {
                            // The white background goes down first, so fills with transparency end
                            // up over white rather than over transparent pixels.
                            graphics.Clear(Color.White);
                            graphics.SmoothingMode = SmoothingMode.HighQuality;
                            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                            graphics.FillRectangle(brush, new Rectangle(0, 0, width, height));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here dispose the bitmap and return null, whereas Fill falls back to its
                // input.
                PLog.LogErrorFormat("## Uni Log ## Cls:GDIImageFillHandler Func:Generate Info:{0}", e);
                bitmap.Dispose();
                return null;
            }

            return PImage.FromGDIImage(bitmap);

        }

    }
}
