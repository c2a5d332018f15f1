/*
 * Wraps the native DevIL image library through P/Invoke. Init starts the library only once,
 * guarded by a static flag. The other calls act on DevIL's current image, so callers create an
 * image name with GenImage, make it current with BindImage, load into it, read its properties with
 * GetInteger or GetFormat, copy pixels out with CopyPixels and release it with DeleteImage.
 * Failures come back as bool or int results and through GetError, not as exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace _3DPPT_IMAGE.DevIL
{
    internal class DevILLoader
    {
        [DllImport("DevIL",EntryPoint = "ilEnable")]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool Enable(EnableCap Mode);

        [DllImport("DevIL",EntryPoint = "ilInit")]
        [SuppressUnmanagedCodeSecurity]
        static extern void ilInit();

        [DllImport("DevIL",EntryPoint = "ilBindImage")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void BindImage(int Image);

        [DllImport("DevIL",EntryPoint = "ilGenImage")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int GenImage();

        [DllImport("DevIL",EntryPoint = "ilDeleteImage")]
        [SuppressUnmanagedCodeSecurity]
        public static extern void DeleteImage(int Num);

        [DllImport("DevIL",EntryPoint = "ilLoad")]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool Load(ImageType Type, string FileName);

        // char* -> string translation "should" be handled by the marshaler
        [DllImport("DevIL",EntryPoint = "ilLoadImage",CharSet=CharSet.Ansi)]
        [SuppressUnmanagedCodeSecurity]
        static extern bool LoadImage(string FileName);

        /// <summary>
        /// Private; reached only through Load(byte[]), which supplies the pinned address and the
        /// byte count as Size.
        /// </summary>
        [DllImport("DevIL",EntryPoint = "ilLoadL")]
        [SuppressUnmanagedCodeSecurity]
        static extern bool LoadL(ImageType Type, System.IntPtr Lump, int Size);

        [DllImport("DevIL",EntryPoint = "ilGetInteger")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int GetInteger(IntName Mode);

        /// <summary>
        /// Copies a region of the bound image into Data, converted to Format and Type; Data must
        /// point to memory large enough for Width × Height × Depth pixels in that layout.
        /// </summary>
        [DllImport("DevIL",EntryPoint = "ilCopyPixels")]
        [SuppressUnmanagedCodeSecurity]
        public static extern int CopyPixels(int XOff, int YOff, int ZOff, int Width,
            int Height, int Depth, ChannelFormat Format,
            ChannelType Type, IntPtr Data);

        [DllImport("DevIL",EntryPoint = "ilActiveMipmap")]
        [SuppressUnmanagedCodeSecurity]
        public static extern bool ActiveMipmap(int Number);

        [DllImport("DevIL",EntryPoint = "ilGetError")]
        [SuppressUnmanagedCodeSecurity]
        public static extern ErrorCode GetError();

        [DllImport("DevIL",EntryPoint = "ilDetermineType",CharSet=CharSet.Ansi)]
        [SuppressUnmanagedCodeSecurity]
        public static extern ImageType DetermineType(string FileName);

        /// <summary>
        /// Set before ilInit runs, so repeated Init calls do nothing; nothing resets it.
        /// </summary>
        private static bool _init = false;

        public static void Init()
        {
            if (!_init)
            {
                _init = true;
                ilInit();
            }
        }

        /// <summary>
        /// Returns LoadL's success flag. Pinning keeps the buffer's address fixed during the native
        /// read, and the handle is freed in finally even if the call throws. Passing
        /// ImageType.Unkwown, value zero, leaves the library to detect the format from the bytes.
        /// </summary>
        public static bool Load(byte[] buffer)
        {
            // Pin memory so GC can't move it while native functions are called
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // Load image
                bool val = LoadL(ImageType.Unkwown, handle.AddrOfPinnedObject(), buffer.Length);

                return val;
            }
            finally
            {
                handle.Free();
            }
        }

        public static bool Load(string filename)
        {
            return LoadImage(filename);
        }

        /// <summary>
        /// Casts the bound image's integer format to ChannelFormat; a value that matches no member
        /// stays as its raw number.
        /// </summary>
        public static ChannelFormat GetFormat()
        {
            return (ChannelFormat)(GetInteger(IntName.ImageFormat));
        }
    }
}
