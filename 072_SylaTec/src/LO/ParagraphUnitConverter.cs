/*
 * Static conversions between centimetres, pixels and points, where points always pass through
 * centimetres on the way. A private helper also asks Win32 for the screen's physical and logical
 * width.
 */
using Common;
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using PriviZo.PPTParse;
using PriviZo.ThreeDChart;

namespace SylaTec.LO
{
    /// <summary>
    /// 段落单位转换器
    /// </summary>
    public class ParagraphUnitConverter
    {
        //image转换比例
        static readonly float CentiPixelConvertRatio = 28.346f;

        /// <summary>
        /// Points are multiplied by this to get centimetres, and PixelToPound divides by it to undo
        /// that step.
        /// </summary>
        const float PointCmRatio = 0.03527f;

        /// <summary>
        /// GetDeviceCaps indices: HORZSIZE returns the screen width in millimetres and HORZRES
        /// returns it in pixels.
        /// </summary>
        const int HORZSIZE = 4;
        const int HORZRES = 8;

        /// <summary>
        /// 厘米转像素
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static float CentimeterToPixel(float val)
        {
            var pixelVal = val * CentiPixelConvertRatio;
            return pixelVal;
        }

        /// <summary>
        /// 像素转厘米
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static float PixelToCentimeter(float val)
        {
            // Negative input yields -1 instead of a negative length, and zero passes through as 0.
            if (val < 0)
                return -1;
            var oneCm = val / CentiPixelConvertRatio;
            return oneCm;
        }

        #region Win32

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("user32.dll")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImportAttribute("user32.dll", EntryPoint = "SetProcessDPIAware")]
        internal static extern bool SetProcessDPIAware();

        /// <summary>
        /// 获取屏幕的缩放比率,用宽度计算
        /// </summary>
        /// <returns></returns>
        private static float MillimetersToPixelsWidth(double val)
        {
            // A null window handle gives the device context of the whole screen, which is released
            // right after both queries.
            IntPtr vdc = GetDC(IntPtr.Zero);

            int physicalWidth = GetDeviceCaps(vdc, HORZSIZE);
            int logicalWidth = GetDeviceCaps(vdc, HORZRES);

            ReleaseDC(IntPtr.Zero, vdc);

            // Pixels per millimetre times the given millimetres.
            return (float)(logicalWidth / (double)physicalWidth * val);
        }
        #endregion


        /// <summary>
        /// 磅转化为像素
        /// </summary>
        /// <returns>像素数值</returns>
        /// <param name="val">磅数据</param>
        public static float PoundToPixel(float val)
        {
            // Example: 10 points gives 0.3527 cm, and times 28.346 that is about 9.99763, which
            // rounds to 9.9976.
            var cmVal = val * PointCmRatio;
            var poundToPixel = CentimeterToPixel(cmVal);
            return (float)Math.Round(poundToPixel, 4);
        }

        public static float PixelToPound(float val)
        {
            // Zero and negative values are returned unchanged, so the -1 that PixelToCentimeter
            // gives for negatives never reaches this method.
            if (val <= 0)
                return val;
            var cm = PixelToCentimeter(val);
            return cm / PointCmRatio;
        }
    }
}
