// Stands in for FreeImage.NET's FreeImageAPI.FIMULTIBITMAP: the handle of a FreeImage multi-page bitmap.
using System;

namespace FreeImageAPI
{
    public struct FIMULTIBITMAP
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }

        public void SetNull()
        {
            data = IntPtr.Zero;
        }
    }
}
