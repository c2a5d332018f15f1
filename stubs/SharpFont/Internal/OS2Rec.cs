// Stands in for SharpFont's internal record of FreeType's TT_OS2 table, up to the Unicode
// ranges (FT_ULong is pointer-sized on Linux).
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct OS2Rec
    {
        public ushort version;
        public short xAvgCharWidth;
        public ushort usWeightClass;
        public ushort usWidthClass;
        public ushort fsType;
        public short ySubscriptXSize;
        public short ySubscriptYSize;
        public short ySubscriptXOffset;
        public short ySubscriptYOffset;
        public short ySuperscriptXSize;
        public short ySuperscriptYSize;
        public short ySuperscriptXOffset;
        public short ySuperscriptYOffset;
        public short yStrikeoutSize;
        public short yStrikeoutPosition;
        public short sFamilyClass;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] panose;
        public UIntPtr ulUnicodeRange1;
        public UIntPtr ulUnicodeRange2;
        public UIntPtr ulUnicodeRange3;
        public UIntPtr ulUnicodeRange4;
    }
}
