/*
 * Extension helpers that inspect and serialize GDI+ images. They detect the format from RawFormat,
 * encode an image to a byte array and read its stored resolution. They also check the pixel format
 * against a CMYK value and against a fixed list of direct-color RGB formats.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    static class GDIImageExtend
    {
        private const PixelFormat Format32bppCmyk = (PixelFormat)8207;

        public static PImageFormat GetImageFormat(this System.Drawing.Image image)
        {
            // Any format other than PNG, GIF, BMP, EMF or WMF, JPEG included, stays Unknown.
            PImageFormat imageFormat = PImageFormat.Unknown;
            ImageFormat rawFormat = image.RawFormat;

            if (rawFormat.Equals(ImageFormat.Png))
            { imageFormat = PImageFormat.Png; }
            else if (rawFormat.Equals(ImageFormat.Gif))
            { imageFormat = PImageFormat.Gif; }
            else if (rawFormat.Equals(ImageFormat.Bmp))
            { imageFormat = PImageFormat.Bmp; }
            else if (rawFormat.Equals(ImageFormat.Emf))
            { imageFormat = PImageFormat.Emf; }
            else if (rawFormat.Equals(ImageFormat.Wmf))
            { imageFormat = PImageFormat.Wmf; }
            return imageFormat;

        }

        public static byte[] ReadBuffer(this System.Drawing.Image image, ImageFormat imageFormat)
        {
            byte[] buffer = null;
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is encoded into memory, then the stream is rewound so the whole
                // encoding can be copied into a buffer of exactly its length.
                image.Save(ms, imageFormat);
                buffer = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(buffer, 0, (int)ms.Length);
            }
            return buffer;
        }

        /// <summary>
        /// Reports the resolution stored in the bitmap, in dots per inch.
        /// </summary>
        public static void GetGraphicsDpi(this Bitmap bitmap, out float dpiX, out float dpiY)
        {
            dpiX = bitmap.HorizontalResolution;
            dpiY = bitmap.VerticalResolution;
        }

        public static bool IsCMYKColorSpace(this System.Drawing.Image image)
        {
            return image.PixelFormat == Format32bppCmyk;
        }

        /// <summary>
        /// Returns false only for formats found in _supportPixelFormats. Every other format returns
        /// true, whether it is indexed or not; for example the Format32bppCmyk value above returns
        /// true.
        /// </summary>
        public static bool IsPixelFormatIndexed(this System.Drawing.Image image)
        {
            var pixelFormat = image.PixelFormat;
            foreach (var item in _supportPixelFormats)
            {
                if (item == pixelFormat)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The direct-color RGB formats for which IsPixelFormatIndexed returns false.
        /// </summary>
        static PixelFormat[] _supportPixelFormats = new PixelFormat[]
            {
                PixelFormat.Format16bppRgb555,
                PixelFormat.Format16bppRgb565,
                PixelFormat.Format24bppRgb,
                PixelFormat.Format32bppArgb,
                PixelFormat.Format32bppPArgb,
                PixelFormat.Format32bppRgb,
                PixelFormat.Format48bppRgb,
                PixelFormat.Format64bppArgb,
                PixelFormat.Format64bppPArgb
            };
    }
}
