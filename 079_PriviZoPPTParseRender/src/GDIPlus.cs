using System;
using System.Runtime.InteropServices;
/// <summary>
/// GDI+ function encapsulation, used to expand GDI+ functions that are not available in .Net
/// </summary>
namespace PriviZo.PPTParseRender
{
    class GDIPlus
    {
        //Set the gamma correction property value for the gradient path brush
        [DllImport("gdiplus.dll")]
        internal extern static int GdipSetPathGradientGammaCorrection(IntPtr brush, bool useGammaCorrection);
    }
}
