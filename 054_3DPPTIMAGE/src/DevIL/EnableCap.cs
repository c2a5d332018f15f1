/*
 * Option codes passed to Enable, which forwards them to ilEnable to switch on behaviour of the
 * native loader.
 */
namespace _3DPPT_IMAGE.DevIL
{
    enum EnableCap
    {
        AbsoluteFormat    = 0x0610,
        AbsoluteOrigin    = 0x0600,
        AbsoluteType    = 0x0612,
        BlitBlend    = 0x0636,
        ConvertPalette    = 0x0630,
        DefaultOnFail    = 0x0632,
        JpgProgressive    = 0x0725,
        NvidiaCompression    = 0x0670,
        OverwriteExistingFile    = 0x0620,
        SaveInterlaced    = 0x0639,
        SquishCompression    = 0x0671,
        UseColorKey    = 0x0635
    };
}
