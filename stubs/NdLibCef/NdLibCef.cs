// Stands in for the native NdLibCef.dll's exports (QuariVik_Init, QuariVik_SetWindowProc, QuariVik_PostChar,
// QuariVik_Release), as a managed plug-in: Init with the native window procedure hooks the program window, so the
// messages sent to it reach the procedure set by SetWindowProc (AppWindow); typed characters go to pages that take
// no input, as nothing is drawn.
using System;

namespace NativePlugins
{
    public static class NdLibCef
    {
        public static bool QuariVik_Init(IntPtr hWnd, bool withNativeWindowProc, bool withConsole)
        {
            if (withNativeWindowProc)
            {
                AppWindow.Hook();
            }
            return true;
        }

        public static void QuariVik_SetWindowProc(Delegate callback)
        {
            AppWindow.WindowProc = callback;
        }

        public static void QuariVik_PostChar(IntPtr hWnd, int wParam)
        {
        }

        public static void QuariVik_Release()
        {
            AppWindow.Unhook();
        }
    }
}
