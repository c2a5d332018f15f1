using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Vector2 = UnityEngine.Vector2;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// The image every handler of this part works on: a GDI+ image (a bitmap, or a metafile for
    /// EMF/WMF) with its size and resolution. Its owner disposes it.
    /// </summary>
    public class PImage : IDisposable
    {
        // GDI+ reads an image from its stream for as long as the image lives.
        private Stream _stream;

        private PImage(System.Drawing.Image image, Stream stream)
        {
            GdiImage = image;
            _stream = stream;
        }

        public System.Drawing.Image GdiImage { get; private set; }

        public int Width
        {
            get { return GdiImage.Width; }
        }

        public int Height
        {
            get { return GdiImage.Height; }
        }

        /// <summary>
        /// False for vector images (metafiles), which are drawn into a bitmap before pixel work.
        /// </summary>
        public bool IsBitmap
        {
            get { return GdiImage is Bitmap; }
        }

        public Vector2 Dpi
        {
            get { return new Vector2(GdiImage.HorizontalResolution, GdiImage.VerticalResolution); }
        }

        /// <summary>
        /// The picture's size as GDI+ gives it: in pixels for a bitmap, in hundredths of a millimetre for a metafile.
        /// </summary>
        public Vector2 PhysicalDimension
        {
            get { return new Vector2(GdiImage.PhysicalDimension.Width, GdiImage.PhysicalDimension.Height); }
        }

        /// <summary>
        /// The picture drawn as a bitmap of the given size (a metafile rasterised).
        /// </summary>
        public PImage Vector2Bitmap(int drawWidth, int drawHeight)
        {
            return PImageAdapter.ImageFormatHandler.Vector2Bitmap(this, drawWidth, drawHeight);
        }

        /// <summary>
        /// A new fully transparent 2x2 image.
        /// </summary>
        public static PImage Clear
        {
            get { return FromColor(new PColor(0, 0, 0, 0), 2, 2); }
        }

        public static PImage FromGDIImage(System.Drawing.Image image)
        {
            return image == null ? null : new PImage(image, null);
        }

        public static PImage FromFile(string path)
        {
            return FromBuffer(File.ReadAllBytes(path));
        }

        public static PImage FromBuffer(byte[] data)
        {
            var stream = new MemoryStream(data);
            return new PImage(System.Drawing.Image.FromStream(stream), stream);
        }

        public static PImage FromColor(PColor color, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return new PImage(bitmap, null);
        }

        /// <summary>
        /// A 32-bit ARGB copy of the given area.
        /// </summary>
        public PImage CreateImageWithAlpha(int x, int y, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(GdiImage, new Rectangle(0, 0, width, height), new Rectangle(x, y, width, height), GraphicsUnit.Pixel);
            }
            return new PImage(bitmap, null);
        }

        /// <summary>
        /// Saves in the image's own format; an image made in memory is saved as PNG.
        /// </summary>
        public void Save(string path)
        {
            Save(path, GdiImage.GetImageFormat());
        }

        public void Save(string path, PImageFormat format)
        {
            ImageFormat imageFormat = ImageFormat.Png;
            switch (format)
            {
                case PImageFormat.Jpeg:
                case PImageFormat.Jpg:
                    imageFormat = ImageFormat.Jpeg;
                    break;
                case PImageFormat.Bmp:
                    imageFormat = ImageFormat.Bmp;
                    break;
                case PImageFormat.Gif:
                    imageFormat = ImageFormat.Gif;
                    break;
                case PImageFormat.Emf:
                    imageFormat = ImageFormat.Emf;
                    break;
                case PImageFormat.Wmf:
                    imageFormat = ImageFormat.Wmf;
                    break;
            }
            // Written through the managed file API, so that the path reaches the same file as every other read of it.
            using (var file = File.Create(path))
            {
                GdiImage.Save(file, imageFormat);
            }
        }

        public void Dispose()
        {
            GdiImage?.Dispose();
            GdiImage = null;
            _stream?.Dispose();
            _stream = null;
        }
    }
}
