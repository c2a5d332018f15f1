/*
 * Extension helpers for System.Drawing bitmaps that read DPI, check pixel formats and copy pixels
 * into a Unity Texture2D. IsPixelFormatIndexed treats every format outside a fixed list of
 * direct-color formats as indexed. GetGraphicsDpi relies on it so that no Graphics is created for
 * those formats.
 */
using System.Drawing.Imaging;
using System.Drawing;
using UnityEngine;
using Graphics = System.Drawing.Graphics;
namespace _3DPPT_IMAGE.GDIImage
{
    internal static class GDImageExtend
    {
        public delegate Color32 ColorDeal(byte R, byte G,byte B,byte A);

        private const PixelFormat Format32bppCmyk = (PixelFormat)8207;

        public static void GetGraphicsDpi(this Bitmap bitmap, out float dpiX, out float dpiY)
        {
            // Listed formats report the Graphics' DPI; any other format reports 96 on both axes.
            dpiY = dpiX = 1;
            if (bitmap.IsPixelFormatIndexed())
            {
                dpiX = dpiY = 96;
            }
            else
            {
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    dpiX = graphic.DpiX;
                    dpiY = graphic.DpiY;
                    return;
                }
            }
        }

        /// <summary>
        /// Locks the bitmap as 32bpp ARGB, which GDI+ lays out in memory as B, G, R, A bytes. A
        /// transparency of exactly 1 uploads those bytes unchanged. Any other value copies each
        /// pixel in memory order into a Color32, keeping the first three bytes in that order and
        /// scaling alpha; for example, 200 at 0.75 becomes 150. No mipmaps are generated, and the
        /// lock is released only after the upload.
        /// </summary>
        public static unsafe Texture2D DrawToBGRATex2D(this Bitmap bmp, float transparency = 1)
        {
            bool notTransparency = transparency == 1;
            int width = bmp.Width;
            int height = bmp.Height;
            Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);

            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            if (notTransparency)
            {
                texture.LoadRawTextureData(data.Scan0, width * height * 4);
            }
            else
            {
                transparency = Mathf.Clamp01(transparency);
                Color32[] pixels = new Color32[width * height];
                byte* pPixel = (byte*)(void*)data.Scan0;
                // The pointer advances linearly, so pixels[j * height + k] walks the array in
                // memory order, four bytes per pixel with no row padding at this 32-bit format.
                for (int j = 0; j < width; j++)
                {
                    for (int k = 0; k < height; k++)
                    {
                        pixels[j * height + k] = new Color32(pPixel[0], pPixel[1], pPixel[2], (byte)(pPixel[3] * transparency));
                        pPixel += 4;
                    }
                }
                texture.SetPixels32(pixels);
            }
            texture.Apply(false);
            bmp.UnlockBits(data);
            return texture;
        }
        public static bool IsCMYKColorSpace(this Image image)
        {
            return image.PixelFormat == Format32bppCmyk;
        }
        public static bool IsPixelFormatIndexed(this Image image)
        {
            PixelFormat pixelFormat = image.PixelFormat;
            foreach (PixelFormat pf in _supportPixelFormats)
            {
                if (pf == pixelFormat)
                {
                    return false;
                }
            }
            return true;
        }
        private static PixelFormat[] _supportPixelFormats = new PixelFormat[]
        {
            PixelFormat.Format24bppRgb,
            PixelFormat.Format32bppRgb,
            PixelFormat.Format32bppPArgb,
            PixelFormat.Format32bppArgb,
            PixelFormat.Format16bppRgb565,
            PixelFormat.Format16bppRgb555,
            PixelFormat.Format48bppRgb,
            PixelFormat.Format64bppArgb,
            PixelFormat.Format64bppPArgb
        };
    }
}
