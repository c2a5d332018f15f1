// Stands in for FreeImage.NET's FreeImageAPI.FIBITMAP: the handle of a FreeImage bitmap (or page).
using System;

namespace FreeImageAPI
{
    public struct FIBITMAP
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }
    }
}
