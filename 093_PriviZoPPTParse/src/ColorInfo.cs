namespace PriviZo.PPTParse
{
    /// <summary>
    /// A fill colour: the colour as written and its transparency (0 opaque, 1 clear); RealColor is
    /// the colour with that transparency applied to its alpha.
    /// </summary>
    public struct ColorInfo
    {
        public RGBColor BaseColor;

        public float Transparency;

        public RGBColor RealColor
        {
            get { return new RGBColor(BaseColor.r, BaseColor.g, BaseColor.b, BaseColor.a * (1f - Transparency)); }
        }
    }
}
