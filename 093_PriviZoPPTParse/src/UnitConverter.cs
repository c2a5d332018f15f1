namespace PriviZo.PPTParse
{
    /// <summary>
    /// Lengths of the flat ODP (centimetres, points) to pixels and back. Slide items are laid out at
    /// 72 dpi (one pixel a point, a 25.4 cm wide page is 720 px); pictures the parse renders are made
    /// at ImageDpi.
    /// </summary>
    public static class UnitConverter
    {
        private const float CentimetersPerInch = 2.54f;
        private const float PointsPerInch = 72f;

        /// <summary>
        /// The resolution pictures are rendered at (an EMF/WMF turned into a PNG is 96 dpi).
        /// </summary>
        public const float ImageDpi = 96f;

        /// <summary>
        /// Picture pixels per slide pixel.
        /// </summary>
        public static float ImageDpiRatio
        {
            get { return ImageDpi / PointsPerInch; }
        }

        public static float CentimeterToPixel(float centimeter, float dpi = PointsPerInch)
        {
            return centimeter / CentimetersPerInch * dpi;
        }

        public static float PixelToCentimeter(float pixel, float dpi = PointsPerInch)
        {
            return pixel / dpi * CentimetersPerInch;
        }

        public static float PoundToPixel(float pound, float dpi = PointsPerInch)
        {
            return pound / PointsPerInch * dpi;
        }

        /// <summary>
        /// Centimetres to the pixels of a rendered picture.
        /// </summary>
        public static float ProcessCentimeterToImagePixel(float centimeter)
        {
            return CentimeterToPixel(centimeter, ImageDpi);
        }
    }
}
