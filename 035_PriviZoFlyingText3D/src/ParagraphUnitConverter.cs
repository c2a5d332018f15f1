using System;
using System.Runtime.InteropServices;   //DllImport

namespace PriviZo.FlyingText3D
{
    class ParagraphUnitConverter
    {
        /// <summary>
        /// 用于获得显示设备的上下文环境（device context,DC）
        /// </summary>
        /// <param name="ptr">一个窗口句柄。如果该值为 NULL，则GetDC 检索整个屏幕的 DC。</param>
        /// <returns>如果成功，返回 DC；否则返回 NULL，要获得错误机制请调用 GetLastError。</returns>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        static extern IntPtr GetDC(IntPtr ptr);

        /// <summary>
        /// 用于释放设备上下文环境（DC）供其他应用程序使用。函数的效果取决于 DC 是不是通用的。
        /// </summary>
        /// <param name="hWnd">要释放的 DC 相关的窗口的句柄。</param>
        /// <param name="hDc">指向要释放的 DC 的句柄。</param>
        /// <returns>如果 DC 被释放则返回值为 1。如果 DC 没被释放则返回值为 0。</returns>
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// 用于返回指定设备的特定信息。
        /// </summary>
        /// <param name="hdc">设备上下文环境的句柄。</param>
        /// <param name="nIndex">要返回的项目。这个参数可以指定 下面这几个值的任一个。</param>
        /// <returns>宽和高分别对应于指定设备所支持的水​​平和垂直宽度</returns>
        /// <remarks>GetDeviceCaps 函数从图形输出设备的标题文件中检索图形设备特定信息。
        /// </remarks>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// 用于禁止系统DPI缩放
        /// </summary>
        /// <returns>如果调用成功，返回值非零；如果调用失败，返回值为零。 要获取更多错误信息，调用GetLastError</returns>
        [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
        internal static extern bool SetProcessDPIAware();

        //毫米转像素
        //可获得水平方向上每毫米的像素数和垂直方向上每毫米的像素数目。用以精确定位(millimeters)
        private static float MillimetersToPixelsWidth(double val)
        {
            // Each call takes the whole-screen DC and hands it back before returning, so no DC is
            // held between conversions.
            IntPtr hdc = GetDC(IntPtr.Zero);
            // Index 4 is HORZSIZE, the physical screen width in millimetres; index 8 is HORZRES,
            // the width in pixels. Only the horizontal ratio is used, for both directions.
            int a1 = GetDeviceCaps(hdc, 4);
            int a0 = GetDeviceCaps(hdc, 8);
            ReleaseDC(IntPtr.Zero, hdc);
            // Pixels per millimetre times val. For example, 1920 px over 508 mm is about 3.78
            // px/mm, so 20 mm gives about 75.6 px.
            return (float)(((double)a0) / (double)a1 * val);

        }

        ///**
        // * 厘米转像素
        // * 该函数将厘米数值转化为相应的像素值
        // * 
        // * @param Float val, 代表一个以厘米为单位的大小数值
        // * @return 相应的像素值
        // */
        public static float CentimeterToPixel(float val)
        {
            // The factor 10 turns centimetres into millimetres before the pixel ratio is applied.
            return 10 * MillimetersToPixelsWidth(val);
        }

        ///**
        // * 像素转厘米
        // * 该函数将像素值转化为相应的厘米值
        // * 
        // * @param Float val, 代表一个以像素为单位的大小数值
        // * @return 相应的厘米值
        // */
        public static float PixelToCentimeter(float val)
        {
            // A negative size gives the marker -1 instead of a negative centimetre value.
            if (val < 0)
            {
                return -1;
            }
            return val / MillimetersToPixelsWidth(1) * 0.1f;
        }

        ///**
        // * 磅转像素
        // * 该函数将磅数值转化为相应的像素点数值
        // * 
        // * @param Float val, 代表一个以磅为单位的大小数值
        // * @return 相应的像素数值
        // */
        public static float PoundToPixel(float val)
        {
            // One point is 1/72 inch, which is about 0.03527 cm. For example, 12 pt is about 0.423
            // cm.
            float fCentimeterVal = val * 0.03527f;
            float val2 = ParagraphUnitConverter.CentimeterToPixel(fCentimeterVal);
            // The result is rounded to 4 decimal places.
            return (float)Math.Round(val2, 4);
        }

        ///**
        // * 像素转磅
        // * 该函数将像素值转化为相应的磅值
        // * 
        // * @param Float val, 代表一个以像素为单位的大小数值
        // * @return 相应的磅值
        // */
        public static float PixelToPound(float val)
        {
            // Zero and negative inputs are returned unchanged, so the -1 marker from
            // PixelToCentimeter never reaches the caller here.
            if (val <= 0)
            {
                return val;
            }
            float mmVal = ParagraphUnitConverter.PixelToCentimeter(val);
            // mmVal holds centimetres, so dividing by 0.03527 gives points.
            return mmVal / 0.03527f;
        }
    }
}
