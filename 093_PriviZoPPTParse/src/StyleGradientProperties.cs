namespace PriviZo.PPTParse
{
    /// <summary>
    /// Every value is held as the raw attribute string; it is converted later, so unparsed text may
    /// reach consumers.
    /// </summary>
    public class StyleGradientProperties
    {
        public string drawName;
        public string drawDisplayName;
        public string drawStyle;
        public string drawStartColor;
        public string drawEndColor;
        public string drawStartIntensity;
        public string drawEndIntensity;
        public string drawAngle;
        public string drawBorder;
    }
}
