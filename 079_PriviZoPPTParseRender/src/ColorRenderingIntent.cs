namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// The rendering intents of mscms CreateMultiProfileTransform (icm.h INTENT_*).
    /// </summary>
    internal enum ColorRenderingIntent : uint
    {
        Perceptual = 0,
    }
}
