// Stands in for SharpFont's SharpFont.FTVector: FreeType's FT_Vector, two pointer-sized coordinates read as 16.16
// fixed-point values.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FTVector
    {
        private IntPtr x;
        private IntPtr y;

        public FTVector(Fixed16Dot16 x, Fixed16Dot16 y)
        {
            this.x = (IntPtr)x.Value;
            this.y = (IntPtr)y.Value;
        }

        public Fixed16Dot16 X
        {
            get { return Fixed16Dot16.FromRawValue((int)x); }
        }

        public Fixed16Dot16 Y
        {
            get { return Fixed16Dot16.FromRawValue((int)y); }
        }
    }
}
