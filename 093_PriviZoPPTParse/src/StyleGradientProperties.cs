/*
 * Holds a gradient style's raw draw: attribute strings and converts them into the renderer's
 * GradientInfo. ToGradientInfo dims both colours by their intensities, turns the border percentage
 * into a 0–1 share, lays out colour stops by style and maps the angle; ParseNumber turns missing
 * or unparsable text into 0.
 */
using System.Collections.Generic;
using System.Globalization;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace PriviZo.PPTParse
{
    public class StyleGradientProperties
    {
        public string drawName;
        public string drawDisplayName;
        public string drawStyle;
        public string drawStartColor;
        public string drawEndColor;
        public string drawStartIntensity;
        public string drawEndIntensity;
        public string drawAngle;
        public string drawBorder;

        /// <summary>
        /// The ODF gradient as the renderer's gradient: linear and axial ones run along draw:angle
        /// (ODF counts it counter-clockwise from a top-to-bottom run, the renderer clockwise from a
        /// left-to-right one); the others go from the centre (end colour) to the edge (start colour).
        /// The border is the share of the run that stays in the start colour; the intensities dim
        /// their colours.
        /// </summary>
        public GradientInfo ToGradientInfo()
        {
            GradientInfo info = new GradientInfo();
            // Example: intensity "50%" gives factor 0.5, halving r, g and b while alpha is kept.
            PColor start = Dim(drawStartColor, drawStartIntensity);
            PColor end = Dim(drawEndColor, drawEndIntensity);
            // Border "20%" gives 0.2; values outside 0–100 are clamped, and a missing border gives
            // 0.
            float border = Mathf.Clamp01(ParseNumber(drawBorder) * 0.01f);
            info.gradientPropList = new List<GradientProp>();
            info.centerRect = new Rect(0.5f, 0.5f, 0f, 0f);
            switch (drawStyle)
            {
                // Start colour at both ends, end colour mid-way, border split between the ends:
                // border 0.2 gives stops 0, 0.1, 0.5, 0.9 and 1.
                case "axial":
                    info.gradient = GradientType.Linear;
                    info.gradientPropList.Add(new GradientProp { position = 0f, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = border * 0.5f, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = 0.5f, colorInfo = end });
                    info.gradientPropList.Add(new GradientProp { position = 1f - border * 0.5f, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = 1f, colorInfo = start });
                    break;
                case "radial":
                case "ellipsoid":
                case "square":
                case "rectangular":
                    // Border 0.2 gives the end colour at 0 and the start colour at 0.8 and 1.
                    info.gradient = drawStyle == "radial" || drawStyle == "ellipsoid" ? GradientType.Radial : GradientType.Rectangle;
                    info.gradientPropList.Add(new GradientProp { position = 0f, colorInfo = end });
                    info.gradientPropList.Add(new GradientProp { position = 1f - border, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = 1f, colorInfo = start });
                    break;
                // Linear, unknown or null style: start colour up to the border, then a blend to
                // the end colour; border 0.2 gives stops 0, 0.2 and 1.
                default:
                    info.gradient = GradientType.Linear;
                    info.gradientPropList.Add(new GradientProp { position = 0f, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = border, colorInfo = start });
                    info.gradientPropList.Add(new GradientProp { position = 1f, colorInfo = end });
                    break;
            }
            // "30deg" gives 90 − 30 = 60; a bare "1800" is 180 degrees, giving −90.
            float angle = 90f - ParseAngle(drawAngle);
            // C# % keeps the dividend's sign, so adding 360 before the second % maps −90 to 270
            // and keeps every result in [0, 360).
            info.angle = ((angle % 360f) + 360f) % 360f;
            return info;
        }

        private static PColor Dim(string color, string intensity)
        {
            RGBColor rgb = color.HexToColor();
            // A missing intensity means full strength, but an unparsable one parses as 0 and turns
            // the colour black.
            float factor = string.IsNullOrEmpty(intensity) ? 1f : Mathf.Clamp01(ParseNumber(intensity) * 0.01f);
            return new RGBColor(rgb.r * factor, rgb.g * factor, rgb.b * factor, rgb.a).ToPColor();
        }

        /// <summary>
        /// draw:angle in degrees: "30deg", "0.5rad", "50grad", or a bare number in tenths of a degree.
        /// </summary>
        private static float ParseAngle(string angle)
        {
            if (string.IsNullOrEmpty(angle))
            {
                return 0f;
            }
            // "grad" is tested before "rad" because "50grad" also ends in "rad"; the other order
            // would parse "50g" and return 0.
            if (angle.EndsWith("deg"))
            {
                return ParseNumber(angle.Substring(0, angle.Length - 3));
            }
            if (angle.EndsWith("grad"))
            {
                return ParseNumber(angle.Substring(0, angle.Length - 4)) * 0.9f;
            }
            if (angle.EndsWith("rad"))
            {
                return ParseNumber(angle.Substring(0, angle.Length - 3)) * Mathf.Rad2Deg;
            }
            return ParseNumber(angle) * 0.1f;
        }

        private static float ParseNumber(string value)
        {
            float number;
            // Percent signs are stripped and the invariant culture is used, so "12.5%" gives 12.5
            // on any locale; null, empty or unparsable text gives 0.
            return float.TryParse(value?.Replace("%", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : 0f;
        }
    }
}
