/*
 * Wraps Windows IMM32 calls so the program can switch the input method editor on for a window and
 * read the text being composed in it. Each public method gets the window's input context itself
 * and releases it before returning, so callers never hold a context between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PriviZo.FlyingText3D
{
    class IME
    {
        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hWnd);
        [DllImport("Imm32.dll")]
        private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        [DllImport("imm32.dll")]
        private static extern bool ImmGetOpenStatus(IntPtr hIMC);

        [DllImport("Imm32.dll")]
        private static extern int ImmSetOpenStatus(IntPtr hIMC, bool open);

        const int GCS_COMPSTR = 0x0008;
        [DllImport("Imm32.dll", CharSet = CharSet.Unicode)]
        private static extern int ImmGetCompositionStringW(IntPtr hIMC, int dwIndex, byte[] lpBuf, int dwBufLen);

        const int SCS_SETSTR = 0x0009;
        [DllImport("imm32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ImmSetCompositionStringW(IntPtr hIMC, int dwIndex, byte[] lpComp, int dwCompLen, byte[] lpRead, int dwReadLen);

        public static void OpenIME(IntPtr hWnd)
        {
            var hIMC = ImmGetContext(hWnd);
            if( hIMC != IntPtr.Zero)
            {
                if (!ImmGetOpenStatus(hIMC))
                {
                    ImmSetOpenStatus(hIMC, true);
                }
                ImmReleaseContext(hWnd, hIMC);
            }
        }

        public static string GetCompositionString(IntPtr hWnd)
        {
            var hIMC = ImmGetContext(hWnd);
            try
            {
                // A null buffer with zero length asks only for the size, which the W variant
                // reports in bytes; the second call fills a buffer of exactly that size.
                int len = ImmGetCompositionStringW(hIMC, GCS_COMPSTR, null, 0);
                if (len > 0)
                {
                    byte[] buf = new byte[len];
                    ImmGetCompositionStringW(hIMC, GCS_COMPSTR, buf, len);
                    // The bytes are UTF-16 little-endian, so 6 bytes decode to 3 characters.
                    return Encoding.Unicode.GetString(buf);
                }
                else
                    return string.Empty;
            }
            finally
            {
                // This runs on both the empty and the filled path, releasing the context once per
                // call.
                ImmReleaseContext(hWnd, hIMC);
            }
        }
    }
}
