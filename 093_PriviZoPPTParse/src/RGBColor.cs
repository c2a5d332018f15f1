namespace PriviZo.PPTParse
{
    /// <summary>
    /// A colour read from the document, each channel from 0 to 1.
    /// </summary>
    public struct RGBColor
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public RGBColor(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static RGBColor Black
        {
            get { return new RGBColor(0, 0, 0, 1); }
        }
    }
}
