// Stands in for SharpFont's SharpFont.Library: one FreeType library instance.
using System;

namespace SharpFont
{
    public class Library
    {
        internal readonly IntPtr Reference;

        public Library()
        {
            FT.Check(FT.FT_Init_FreeType(out Reference));
        }
    }
}
