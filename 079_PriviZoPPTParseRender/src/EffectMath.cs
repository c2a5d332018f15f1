/*
 * Per-channel colour arithmetic on byte values: watermark washing, black-and-white thresholding,
 * brightness and contrast, greyscale, and blending two colours by a 0–255 weight. Float results
 * are clamped or rounded back into a byte, and the PColor overload runs the byte version on r, g
 * and b while keeping alpha.
 */
namespace PriviZo.PPTParseRender
{
    internal class EffectMath
    {
        /// <summary>
        /// Values of 150 and above become white, and lower ones are squeezed into 205–249, so 100
        /// maps to 235 and 0 maps to 205.
        /// </summary>
        public static byte TransWaterMark(byte value)
        {
            byte res;
            if (value >= 150)
            {
                res = 255;
            }
            else
            {
                res = (byte)(value * 0.3f + 205f);
            }
            return res;
        }

        public unsafe static  byte TransMono(byte r,byte g ,byte b,float threshold)
        {
            // The weights are 54, 182 and 18 out of 255, since 18/85 equals 54/255, so pure white
            // scores 254 before the threshold test.
            float value = 18 * r / 85f + 182 * g / 255f + 18 * b / 255f;
            byte res;
            if (value > threshold)
            {
                res = 255;
            }
            else
            {
                res = 0;
            }
            return res;
        }
        //对比度
        public static byte TransLuminanceAndContrast(byte value, float luminance,float contrast)
        {
            float finalColor = value;
            /*亮度对比度*/
            if (contrast == 1)
            {
                if (finalColor >= 127.5)
                {
                    finalColor = 255;
                }
                else
                {
                    finalColor = 0;
                }
            }
            else if (contrast >= 0)
            {
                // For contrast between 0 and 1 the factor becomes 1/(1-c)-1, so 0.5 gives 1. A
                // value of 200 with zero luminance then becomes 272.5 and clamps to 255.
                contrast = 1 - contrast;
                contrast = 1 / contrast - 1;
                finalColor = finalColor + (finalColor - 127.5f + (luminance * 127.5f)) * contrast + (luminance * 255f);
            }
            else
            {
                // Negative contrast is used directly as the factor, so -1 with zero luminance
                // pulls every value to 127.5.
                finalColor = finalColor + (finalColor - 127.5f + (luminance * 127.5f)) * contrast + (luminance * 255f);
            }
              

            if (finalColor > 255)
            {
                finalColor = 255;
            }

            if (finalColor < 0)
            {
                finalColor = 0;
            }


            return (byte)finalColor;
        }

        public static byte TransLuminance(byte value, float luminance)
        {
            float finalColor = value;
            // Positive luminance moves the value toward 255 by that fraction, so 100 with 0.4
            // gives 162. Negative luminance scales it toward 0, so 100 with -0.2 gives 80.
            if (luminance > 0)
            {
                finalColor += (255 - finalColor) * luminance;
            }
            else
            {
                finalColor += finalColor * luminance;
            }

            if (finalColor > 255)
            {
                finalColor = 255;
            }

            if (finalColor < 0)
            {
                finalColor = 0;
            }


            return (byte)finalColor;

        }

        public static PColor TransLuminance(PColor color, float luminance)
        {
            PColor finalColor = new PColor()
            {
                r = TransLuminance(color.r, luminance),
                g = TransLuminance(color.g, luminance),
                b = TransLuminance(color.b, luminance),

                a = color.a,
            };
            return finalColor;
        }
        public unsafe static byte TransGrayscale(byte r, byte g, byte b)
        {
            float color = 18 * r / 85f + 182 * g / 255f + 18 * b / 255f;
            if (color > 255)
            {
                color = 255;
            }
            return (byte)color;
        }

        public unsafe static float TransGray(byte r ,byte g ,byte b)
        {
            // The weights 76, 150 and 29 add up to 255, which keeps the result within 0..255
            // without clamping.
            float gray = (29*b + 150*g + 76*r) / 255f;
            return gray;
        }

        public unsafe static byte TransValue(float val,byte color1,byte color2)
        {
            // val is a 0–255 weight: 0 returns color1, 255 returns color2, and 128 between 0 and
            // 255 gives 128.
            float val2 = val * color2 / 255f;
            float val1 = (255 - val) * color1 / 255f;
            byte value = (byte)System.Math.Round(val1 + val2, 0);
            return value;
        }

    }
}
