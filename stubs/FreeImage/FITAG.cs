// Stands in for FreeImage.NET's FreeImageAPI.FITAG: the handle of a FreeImage metadata tag.
using System;

namespace FreeImageAPI
{
    public struct FITAG
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }
    }
}
