// Stands in for FreeImage.NET's FreeImageAPI.FreeImage: the FreeImage calls the code makes, from libfreeimage.so.3.
// The ...U calls take a UTF-16 path on Windows; FreeImage on Linux reads UTF-8 paths through the plain calls.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FreeImageAPI
{
    public static class FreeImage
    {
        private const string FreeImageLibrary = "libfreeimage.so.3";

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetFileType")]
        private static extern FREE_IMAGE_FORMAT GetFileTypeNative(byte[] filename, int size);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_FIFSupportsReading")]
        private static extern int FIFSupportsReadingNative(FREE_IMAGE_FORMAT fif);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_OpenMultiBitmap")]
        private static extern IntPtr OpenMultiBitmapNative(FREE_IMAGE_FORMAT fif, byte[] filename, int createNew, int readOnly, int keepCacheInMemory, FREE_IMAGE_LOAD_FLAGS flags);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_CloseMultiBitmap")]
        private static extern int CloseMultiBitmapNative(IntPtr bitmap, int flags);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetPageCount")]
        private static extern int GetPageCountNative(IntPtr bitmap);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_LockPage")]
        private static extern IntPtr LockPageNative(IntPtr bitmap, int page);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_UnlockPage")]
        private static extern void UnlockPageNative(IntPtr bitmap, IntPtr data, int changed);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetWidth")]
        private static extern uint GetWidthNative(IntPtr dib);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetHeight")]
        private static extern uint GetHeightNative(IntPtr dib);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetPitch")]
        private static extern uint GetPitchNative(IntPtr dib);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetBits")]
        private static extern IntPtr GetBitsNative(IntPtr dib);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_Rescale")]
        private static extern IntPtr RescaleNative(IntPtr dib, int width, int height, FREE_IMAGE_FILTER filter);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_Unload")]
        private static extern void UnloadNative(IntPtr dib);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetMetadata")]
        private static extern int GetMetadataNative(FREE_IMAGE_MDMODEL model, IntPtr dib, byte[] key, out IntPtr tag);

        [DllImport(FreeImageLibrary, EntryPoint = "FreeImage_GetTagValue")]
        private static extern IntPtr GetTagValueNative(IntPtr tag);

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }

        public static FREE_IMAGE_FORMAT GetFileType(StringBuilder filename, int size)
        {
            return GetFileTypeNative(Utf8(filename.ToString()), size);
        }

        public static bool FIFSupportsReading(FREE_IMAGE_FORMAT fif)
        {
            return FIFSupportsReadingNative(fif) != 0;
        }

        public static FIMULTIBITMAP OpenMultiBitmapU(FREE_IMAGE_FORMAT fif, StringBuilder filename, bool createNew, bool readOnly, bool keepCacheInMemory, FREE_IMAGE_LOAD_FLAGS flags)
        {
            return new FIMULTIBITMAP
            {
                data = OpenMultiBitmapNative(fif, Utf8(filename.ToString()), createNew ? 1 : 0, readOnly ? 1 : 0, keepCacheInMemory ? 1 : 0, flags)
            };
        }

        public static void CloseMultiBitmapEx(ref FIMULTIBITMAP bitmap)
        {
            if (!bitmap.IsNull)
            {
                CloseMultiBitmapNative(bitmap.data, 0);
                bitmap.data = IntPtr.Zero;
            }
        }

        public static int GetPageCount(FIMULTIBITMAP bitmap)
        {
            return GetPageCountNative(bitmap.data);
        }

        public static FIBITMAP LockPage(FIMULTIBITMAP bitmap, int page)
        {
            return new FIBITMAP { data = LockPageNative(bitmap.data, page) };
        }

        public static void UnlockPage(FIMULTIBITMAP bitmap, FIBITMAP page, bool changed)
        {
            UnlockPageNative(bitmap.data, page.data, changed ? 1 : 0);
        }

        public static uint GetWidth(FIBITMAP dib)
        {
            return GetWidthNative(dib.data);
        }

        public static uint GetHeight(FIBITMAP dib)
        {
            return GetHeightNative(dib.data);
        }

        public static uint GetPitch(FIBITMAP dib)
        {
            return GetPitchNative(dib.data);
        }

        public static IntPtr GetBits(FIBITMAP dib)
        {
            return GetBitsNative(dib.data);
        }

        public static FIBITMAP Rescale(FIBITMAP dib, int width, int height, FREE_IMAGE_FILTER filter)
        {
            return new FIBITMAP { data = RescaleNative(dib.data, width, height, filter) };
        }

        public static void Unload(FIBITMAP dib)
        {
            UnloadNative(dib.data);
        }

        public static bool GetMetadata(FREE_IMAGE_MDMODEL model, FIBITMAP dib, string key, out FITAG tag)
        {
            int found = GetMetadataNative(model, dib.data, Utf8(key), out IntPtr data);
            tag = new FITAG { data = data };
            return found != 0;
        }

        public static IntPtr GetTagValue(FITAG tag)
        {
            return GetTagValueNative(tag.data);
        }
    }
}
