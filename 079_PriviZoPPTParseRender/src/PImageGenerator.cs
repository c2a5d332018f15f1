/*
 * Flattens a list of images into one bitmap. A white canvas of the given size is filled with each
 * image in turn, used as a tiled texture, so later images cover earlier ones except where they are
 * transparent. Errors are logged and give null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// UniImage Production Factory
    /// </summary>
    public class PImageGenerator
    {
        /// <summary>
        /// Combine pictures
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageBuffers"></param>
        /// <returns></returns>
        public static PImage CombineImage(int width, int height, List<PImage> imageBuffers)
        {
            PImage uniImage = null;
            //Combine pictures on demand
            try
            {
                // A null or empty list returns null rather than a blank canvas.
                if (imageBuffers != null && imageBuffers.Count > 0)
                {
                    Bitmap defaultBitmap = new Bitmap(width, height);
                    RectangleF drawRect = new RectangleF(0, 0, width, height);
                    using (Graphics canvas = Graphics.FromImage(defaultBitmap))
                    {
                        canvas.FillRectangle(new SolidBrush(Color.White), drawRect);

                        for (int i = 0; i < imageBuffers.Count; i++)
                        {
                            System.Drawing.Image bufferImage = imageBuffers[i].GdiImage;
                            // An image smaller than the canvas is repeated across it starting from
                            // the top-left corner. It is drawn at its own size and is not
                            // stretched to fit the canvas.
                            TextureBrush textureBrush = new TextureBrush(bufferImage, WrapMode.Tile);
                            canvas.FillRectangle(textureBrush, drawRect);
                        }
                        uniImage = PImage.FromGDIImage(defaultBitmap);
                    }
                }
            }
            catch (Exception e)
            {
                PLog.LogErrorFormat("## Uni Error ## Cls:PImageGenerator Func:CombineImage Info:{0}", e);
            }
            return uniImage;

        }

    }
}
