namespace PriviZo.PPTParseRender
{
    public enum ImageColorMode
    {
        /// <summary>
        /// Picture colour modes; the Mono members name their threshold in percent.
        /// </summary>
        None,
        GreyScale,//gray scale
        Mono25,//Monochrome 25%
        Mono50,//Monochrome 50%
        Mono75,//Monochrome 75%
        Standard,//standard
        WaterMark//Watermark mode
    }
}
