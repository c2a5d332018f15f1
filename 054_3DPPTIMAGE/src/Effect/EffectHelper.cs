/*
 * Per-channel byte transforms for image effects: watermark lightening, two-level thresholding,
 * luminance and contrast adjustment, grayscale, and blending between two colors. Each is a pure
 * static function of one pixel's values, so callers can apply them channel by channel in any
 * order. Results that can leave 0–255 are clamped before the byte cast.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE.Effect
{
    class EffectHelper
    {
        /// <summary>
        /// Values of 150 and up become 255, and lower ones map linearly into 205–249. For example,
        /// 100 gives 100*0.3+205 = 235.
        /// </summary>
        public static byte TransWaterMark(byte value)
        {
            if (value >= 150)
            {
                return 255;
            }
            else
            {
                return (byte)(value * 0.3f + 205);
            }
        }

        //黑白二值
        public static byte TransMono(byte r, byte g, byte b, float threshold)
        {
            // This is the same weighted sum as TransGrayscale. White (255,255,255) gives 54+182+18
            // = 254, so a threshold of 254 or more never yields 255.
            float res = (18f * r / 85f + 182f * g / 255f + 18f * b / 255f);
            if (res > threshold)
            {
                return 255;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 亮度调节
        /// </summary>
        public static byte TransLuminanceAndContrast(byte value, float luminance, float contrast)
        {
            float resR = value;
            // A contrast of exactly 1 thresholds at mid-gray and ignores luminance.
            if (contrast == 1)
            {
                // 黑白
                if (resR >= 127.5)
                {
                    resR = 255;
                }
                else
                {
                    resR = 0;
                }
            }
            else
            {
                if (contrast >= 0)
                {
                    // Contrast in [0,1) is remapped to 1/(1-c)-1, so 0.5 gives a factor of 1 and
                    // value 200 with luminance 0 becomes 200+72.5 = 272.5, clamped to 255.
                    // Negative contrast is used as the factor directly and pulls values toward
                    // 127.5.
                    contrast = 1 - contrast;
                    contrast = 1 / contrast - 1;

                    resR = resR + (resR - 127.5f + luminance * 127.5f) * contrast + luminance * 255;
                }
                else
                {
                    resR = resR + (resR - 127.5f + luminance * 127.5f) * contrast + luminance * 255;
                }


            }

            if (resR > 255)
            {
                resR = 255;
            }
            if (resR < 0)
            {
                resR = 0;
            }
            return (byte)resR;
        }

        public static byte TransLuminance(byte value, float luminance)
        {
            float res = value;
            // Positive luminance moves the value that fraction of the way to 255, and negative
            // luminance scales it toward 0. For example, 100 becomes 177 at 0.5 and 50 at -0.5.
            if (luminance > 0)
            {
                res += (255 - res) * luminance;
            }
            else
            {
                res += res * luminance;
            }

            if (res > 255)
            {
                res = 255;
            }
            if (res < 0)
            {
                res = 0;
            }
            return (byte)res;
        }

        public static Color32 TransLuminance(Color32 color, float luminance)
        {
            Color32 resColor = new Color32();
            resColor.r = TransLuminance(color.r, luminance);
            resColor.g = TransLuminance(color.g, luminance);
            resColor.b = TransLuminance(color.b, luminance);
            resColor.a = color.a;

            return resColor;
        }

        //灰度处理
        public static byte TransGrayscale(byte r, byte g, byte b)
        {
            float res = (18f * r / 85f + 182f * g / 255f + 18f * b / 255f);
            if (res > 255)
            {
                res = 255;
            }
            return (byte)res;

        }

        // 图片水印的灰度算法
        public static float TransGray(byte r, byte g, byte b)
        {
            // Returns an unclamped float; white gives (29+150+76)*255/255 = 255.
            float res = (29f * b + 150f * g + 76f * r) / 255f;
            return res;
        }
        //数值颜色转换
        public static byte TransValue(float val, byte color1, byte color2)
        {
            // A val of 0 gives color1 and 255 gives color2. Math.Round rounds an exact .5 to the
            // even byte.
            float c2 = val * color2 / 255f;
            float c1 = (255f - val) * color1 / 255f;
            byte reset = (byte)Math.Round(c1 + c2, 0);
            return reset;
        }
    }
}
