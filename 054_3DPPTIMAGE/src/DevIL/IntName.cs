namespace _3DPPT_IMAGE.DevIL
{
    /// <summary>
    /// The ilGetInteger modes that the loader asks for, as DevIL numbers them (IL_IMAGE_WIDTH,
    /// IL_IMAGE_HEIGHT, IL_IMAGE_FORMAT).
    /// </summary>
    internal enum IntName
    {
        ImageWidth  = 0x0DE4,
        ImageHeight = 0x0DE5,
        ImageFormat = 0x0DEA
    }
}
