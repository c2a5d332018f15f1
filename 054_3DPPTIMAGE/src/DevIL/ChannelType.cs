/*
 * Per-component data types passed to CopyPixels as Type, setting how each channel is stored in the
 * output buffer.
 */
namespace _3DPPT_IMAGE.DevIL
{
    internal enum ChannelType
    {
        Byte          = 0x1400,
        Double        = 0x140A,
        Float         = 0x1406,
        Half          = 0x140B,
        Int           = 0x1404,
        Short         = 0x1402,
        UnsignedByte  = 0x1401,
        UnsignedInt   = 0x1405,
        UnsignedShort = 0x1403
    }
}
