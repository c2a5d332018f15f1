/*
 * Converts Unity colors to and from hex strings. ColorToInt packs the channels as RRGGBBAA in one
 * int, and the two encoders format that int as six or eight hex digits. The two parsers read hex
 * pairs back into a Color32.
 */
using System;
using UnityEngine;
namespace SylaTec
{
    /// <summary>
    /// 颜色通用功能
    /// </summary>
    public class ColorTool
    {
        /// <summary>颜色编码</summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string EncodeColor(UnityEngine.Color c)
        {
            // Shift binds tighter than &, so this is (packed >> 8) & 0xFFFFFF. The mask clears the
            // sign bits that a red of 128 or more spreads: Color(1,0,0,1) packs to 0xFF0000FF,
            // shifts to 0xFFFF0000 and masks to 0xFF0000, giving #FF0000.
            int alpha = 0x00FFFFFF & ColorToInt(c) >> 8;//去掉透明度
            return string.Format("#{0}", DecimalToHex6(alpha));
        }

        /// <summary>颜色编码8版，8位编码，即包含Alpha</summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string EncodeColor8(UnityEngine.Color c)
        {
            // A negative int prints as its two's-complement bits, so Color(1,0,0,1) gives
            // #FF0000FF.
            int alpha = ColorToInt(c);//保留透明度
            return string.Format("#{0}", DecimalToHex8(alpha));
        }

        /// <summary>
        /// UnityEngine.Color转int
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int ColorToInt(UnityEngine.Color c)
        {
            int result = 0;
            // Channels are expected between 0 and 1 so each rounds into one byte; red lands in the
            // top byte and alpha in the lowest.
            result |= Mathf.RoundToInt(c.r * 255f) << 24;
            result |= Mathf.RoundToInt(c.g * 255f) << 16;
            result |= Mathf.RoundToInt(c.b * 255f) << 8;
            result |= Mathf.RoundToInt(c.a * 255f);
            return result;
        }

        private static string DecimalToHex6(int num)
        {
            num &= 0xFFFFFF;//去掉透明度后保留6位数，不足的用0补全
            return num.ToString("X6");
        }
        private static string DecimalToHex8(int num)
        {
            return num.ToString("X8");//保留8位数，不足的用0补全
        }
        /// <summary>字符转颜色</summary>
        /// <param name="hex">"#XXXXXX"6位带‘#’</param>
        public static UnityEngine.Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            // Needs at least six hex digits after the leading '#' characters are trimmed; shorter
            // or non-hex input throws.
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, 255);
        }

        /// <summary>字符转颜色,8版，支持6位或8位带‘#’</summary>
        /// <param name="hex">"#XXXXXXXX"</param>
        public static UnityEngine.Color HexToColor8(string hex)
        {
            hex =hex.TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            byte a = 255;
            // Any length other than 8 keeps alpha at 255; for example, #FF800080 yields r 255, g
            // 128, b 0, a 128.
            if (hex.Length == 8)
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color32(r, g, b, a);
        }
    }
}
