// Stands in for SharpFont's SharpFont.CharMap: one of a face's character maps.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    public class CharMap
    {
        private readonly Internal.CharMapRec rec;

        internal CharMap(IntPtr reference)
        {
            rec = Marshal.PtrToStructure<Internal.CharMapRec>(reference);
        }

        public Encoding Encoding
        {
            get { return rec.encoding; }
        }
    }
}
