/*
 * Rasterizes any GDI+ Image into a new Bitmap stretched to a given size. On failure it logs the
 * error and returns a 2×2 solid white bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using _3DPPT_IMAGE.Effect;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
namespace _3DPPT_IMAGE.GDIImage
{
    class GDIImageConvert
    {
        /// <summary>
        ///  Draw to Bitmap
        /// </summary>
        public static Bitmap DrawToBitmap(Image image, int width, int height)
        {
            try
            {
                Bitmap destImage = new Bitmap(width, height);
                using (Graphics graphic = Graphics.FromImage(destImage))
                {
                    graphic.DrawImage(image, 0, 0, width, height);
                }
                return destImage;
            }
            catch (Exception e)
            {
                Log.LogErrorFormat("## Uni Error ## Cls:{0} Func:{1} DrawSize:{2} Info:{3}", "GDIImageConvert", "DrawToBitmap", width + "," + height, e);
                // The fallback is not the requested size, but the stretch fill scales by the
                // bitmap's own width and height, so it still covers the area.
                return GetSolidBitmap(Color.White);
            }
        }
        private static Bitmap GetSolidBitmap(Color color, int width = 2, int height = 2)
        {
            Bitmap destImage = new Bitmap(width, height);
            using (Graphics graphic = Graphics.FromImage(destImage))
            {
                graphic.Clear(color);
            }
            return destImage;
        }
    }
}
