/*
 * Image type codes passed to the native loader through Load(ImageType, string) and returned by
 * DetermineType. Unkwown is zero, the value Load(byte[]) passes so the format is detected from the
 * data.
 */
namespace _3DPPT_IMAGE.DevIL
{
    /// <summary>
    /// 图片类型
    /// </summary>
    internal enum ImageType
    {
        Bmp        = 0x0420,
        Cut        = 0x0421,
        Doom       = 0x0422,
        DoomFlat   = 0x0423,
        Ico        = 0x0424,
        Jfif       = 0x0425,
        /// <summary>
        /// Jpg has the same value as Jfif, so both names denote one code, and converting that value
        /// to text may give either name.
        /// </summary>
        Jpg        = 0x0425,
        Ilbm       = 0x0426,
        Pcd        = 0x0427,
        Pcx        = 0x0428,
        Pic        = 0x0429,
        Png        = 0x042A,
        Pnm        = 0x042B,
        Sgi        = 0x042C,
        Tga        = 0x042D,
        Tif        = 0x042E,
        CHead      = 0x042F,
        Raw        = 0x0430,
        Mdl        = 0x0431,
        Wal        = 0x0432,
        Lif        = 0x0434,
        Mng        = 0x0435,
        /// <summary>
        /// Jng has the same value as Mng, so the two are interchangeable when passed to the native
        /// calls.
        /// </summary>
        Jng        = 0x0435,
        Gif        = 0x0436,
        Dds        = 0x0437,
        Dcx        = 0x0438,
        Psd        = 0x0439,
        Exif       = 0x043A,
        Psp        = 0x043B,
        Pix        = 0x043C,
        Pxr        = 0x043D,
        Xpm        = 0x043E,
        Hdr        = 0x043F,
        Icns       = 0x0440,
        Jp20       = 0x0441,
        Exr0       = 0x0442,
        Wdp0       = 0x0443,
        Vtf0       = 0x0444,
        WBmp       = 0x0445,
        Sun0       = 0x0446,
        Iff0       = 0x0447,
        Tpl0       = 0x0448,
        Fits       = 0x0449,
        DiCom      = 0x044A,
        Iwi        = 0x044B,
        Blp        = 0x044C,
        Ftx        = 0x044D,
        Rot        = 0x044E,
        Texture    = 0x044F,
        Dpx        = 0x0450,
        Utx        = 0x0451,
        Mp3        = 0x0452,
        Unkwown        = 0x0000
    }
}
