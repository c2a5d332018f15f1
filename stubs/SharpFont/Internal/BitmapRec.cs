// Stands in for SharpFont's SharpFont.Internal.BitmapRec: FreeType's FT_Bitmap.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct BitmapRec
    {
        public uint rows;
        public uint width;
        public int pitch;
        public IntPtr buffer;
        public ushort num_grays;
        public byte pixel_mode;
        public byte palette_mode;
        public IntPtr palette;
    }
}
