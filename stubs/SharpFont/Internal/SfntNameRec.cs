// Stands in for SharpFont's internal record of FreeType's FT_SfntName.
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct SfntNameRec
    {
        public ushort platform_id;
        public ushort encoding_id;
        public ushort language_id;
        public ushort name_id;
        public IntPtr @string;
        public uint string_len;
    }
}
