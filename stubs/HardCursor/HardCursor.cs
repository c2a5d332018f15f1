// Stands in for the native HardCursor.dll's exports (GetHardCursor, Release), as a managed plug-in: the image of a
// Win32 cursor (ids 32512-32651) is a blank, transparent 32x32 RGBA image, kept until Release, as cursors are not drawn.
using System;
using System.Runtime.InteropServices;

namespace NativePlugins
{
    public static class HardCursor
    {
        private const int Size = 32;
        private static IntPtr s_Image = IntPtr.Zero;

        public static IntPtr GetHardCursor(int cursorID, out int width, out int height)
        {
            Release();
            width = height = 0;
            if (cursorID < 32512 || cursorID > 32651)
            {
                return IntPtr.Zero;
            }
            width = height = Size;
            s_Image = Marshal.AllocHGlobal(Size * Size * 4);
            Marshal.Copy(new byte[Size * Size * 4], 0, s_Image, Size * Size * 4);
            return s_Image;
        }

        public static void Release()
        {
            if (s_Image != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(s_Image);
                s_Image = IntPtr.Zero;
            }
        }
    }
}
