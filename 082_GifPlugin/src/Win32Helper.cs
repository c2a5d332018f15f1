using System;
using System.Runtime.InteropServices;

namespace GifPlugin
{
    /// <summary>
    /// Exposes kernel32 RtlMoveMemory as CopyMemory, copying count bytes from src to dest.
    /// </summary>
    public class Win32Helper
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
        public static extern void CopyMemory(IntPtr dest,IntPtr src,uint count);
    }
}
