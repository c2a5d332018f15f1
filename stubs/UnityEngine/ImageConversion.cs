// Stands in for Unity's UnityEngine.ImageConversion: PNG/JPG into and out of a Texture2D, handed to System.Drawing
// (libgdiplus under Mono). As in Unity, these are extension methods, so tex.LoadImage(bytes) reads the same.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        /// <summary>Decodes a PNG or JPG: the texture takes the image's size (RGBA32, or RGB24 for a JPG); false when the bytes are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored here and the pixels stay readable, unlike Unity, which
            // drops the texture's CPU-side copy when it is true.
            if (tex == null || data == null || data.Length == 0)
            {
                return false;
            }
            Bitmap bitmap = null;
            bool jpeg;
            int w;
            int h;
            try
            {
                // libgdiplus may take bytes that are no image and fail only when they are read.
                bitmap = new Bitmap(new MemoryStream(data));
                jpeg = bitmap.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg);
                w = bitmap.Width;
                h = bitmap.Height;
            }
            catch (Exception)
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
                return false;
            }
            using (bitmap)
            {
                tex.Resize(w, h, jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32, false);
                BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(locked.Scan0 + y * locked.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                    {
                        // Bitmap rows run top down and hold B, G, R, A; a texture's rows run bottom up.
                        tex.m_Pixels[(h - 1 - y) * w + x] = new Color32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], jpeg ? (byte)255 : row[x * 4 + 3]);
                    }
                }
                bitmap.UnlockBits(locked);
            }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            return Encode(tex, System.Drawing.Imaging.ImageFormat.Png, null);
        }

        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            return EncodeToJPG(tex, 75);
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Math.Max(1, Math.Min(100, quality)));
            // When no JPEG encoder is found, the image is saved with the encoder's default quality
            // and the quality argument has no effect, unlike Unity, which always applies it.
            return Encode(tex, System.Drawing.Imaging.ImageFormat.Jpeg, codec == null ? null : new Tuple<ImageCodecInfo, EncoderParameters>(codec, parameters));
        }

        private static byte[] Encode(Texture2D tex, System.Drawing.Imaging.ImageFormat format, Tuple<ImageCodecInfo, EncoderParameters> jpeg)
        {
            int w = tex.width;
            int h = tex.height;
            if (w <= 0 || h <= 0)
            {
                return new byte[0];
            }
            using (Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                BitmapData locked = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = tex.m_Pixels[(h - 1 - y) * w + x];
                        row[x * 4] = c.b;
                        row[x * 4 + 1] = c.g;
                        row[x * 4 + 2] = c.r;
                        row[x * 4 + 3] = c.a;
                    }
                    Marshal.Copy(row, 0, locked.Scan0 + y * locked.Stride, row.Length);
                }
                bitmap.UnlockBits(locked);
                using (MemoryStream stream = new MemoryStream())
                {
                    if (jpeg != null)
                    {
                        bitmap.Save(stream, jpeg.Item1, jpeg.Item2);
                    }
                    else
                    {
                        bitmap.Save(stream, format);
                    }
                    return stream.ToArray();
                }
            }
        }
    }
}
