// Stands in for SharpFont's SharpFont.Internal.CharMapRec: FreeType's FT_CharMapRec.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct CharMapRec
    {
        public IntPtr face;
        public Encoding encoding;
        public ushort platform_id;
        public ushort encoding_id;
    }
}
