/*
 * Binds the DevIL entry points the loader calls. ilInit must run once before the others. DevIL
 * acts on the currently bound image, so a name from ilGenImages must be bound with ilBindImage
 * before ilLoadL, ilGetInteger or ilCopyPixels work on it, and it is freed with ilDeleteImages
 * afterwards.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// The DevIL image library calls the image loader makes, under DevIL's own names, with the
    /// constants of its header that it passes.
    /// </summary>
    internal static class DevILLoader
    {
        public const uint IL_TYPE_UNKNOWN = 0x0000;
        public const uint IL_ORIGIN_SET = 0x0600;
        public const uint IL_IMAGE_WIDTH = 0x0DE4;
        public const uint IL_IMAGE_HEIGHT = 0x0DE5;
        public const uint IL_RGBA = 0x1908;
        public const uint IL_UNSIGNED_BYTE = 0x1401;

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call.
        /// </summary>
        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern void ilInit();

        /// <summary>
        /// U1 marshals DevIL's one-byte ILboolean return, which the default four-byte bool
        /// marshalling would misread.
        /// </summary>
        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ilEnable(uint mode);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern void ilGenImages(int num, uint[] images);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern void ilBindImage(uint image);

        /// <summary>
        /// Passing IL_TYPE_UNKNOWN as type lets DevIL detect the format from the bytes themselves;
        /// size is the lump's length in bytes.
        /// </summary>
        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ilLoadL(uint type, byte[] lump, uint size);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern int ilGetInteger(uint mode);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ilActiveMipmap(uint number);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern void ilDeleteImages(int num, uint[] images);

        [DllImport("DevIL"), SuppressUnmanagedCodeSecurity]
        public static extern uint ilCopyPixels(uint xOff, uint yOff, uint zOff, uint width, uint height, uint depth, uint format, uint type, byte[] data);
    }
}
