// The 3D text engine's own declarations of the DevIL image library's functions (its missing file, written from its
// callers); the library is Windows-only here and is called behind IlLoader's caller's platform check.
using System;
using System.Runtime.InteropServices;

namespace PriviZo.FlyingText3D
{
    internal static class IlInterop
    {
        private const string DevIL = "DevIL";

        public const int IL_TYPE_UNKNOWN = 0x0000;
        public const int IL_ORIGIN_SET = 0x0600;
        public const int IL_ORIGIN_LOWER_LEFT = 0x0601;
        public const int IL_RGBA = 0x1908;
        public const int IL_UNSIGNED_BYTE = 0x1401;
        public const int IL_IMAGE_WIDTH = 0x0DE4;
        public const int IL_IMAGE_HEIGHT = 0x0DE5;

        [DllImport(DevIL)]
        public static extern void ilInit();

        [DllImport(DevIL)]
        public static extern bool ilEnable(int mode);

        [DllImport(DevIL)]
        public static extern bool ilOriginFunc(int mode);

        [DllImport(DevIL)]
        public static extern int ilGenImage();

        [DllImport(DevIL)]
        public static extern void ilBindImage(int image);

        [DllImport(DevIL)]
        public static extern bool ilLoadL(int type, byte[] lump, int size);

        [DllImport(DevIL)]
        public static extern bool ilConvertImage(int destFormat, int destType);

        [DllImport(DevIL)]
        public static extern int ilGetInteger(int mode);

        [DllImport(DevIL)]
        public static extern IntPtr ilGetData();

        [DllImport(DevIL)]
        public static extern void ilDeleteImages(int num, ref int images);
    }
}
