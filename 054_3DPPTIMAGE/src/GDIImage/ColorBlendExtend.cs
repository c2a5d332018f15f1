/*
 * Color helpers for GDI+ gradient blends: per-channel interpolation, a 2.2 power curve, a test for
 * transparency, and Interpolation, which subdivides blend stops whose alpha differs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UnityEngine;
using Color = System.Drawing.Color;

namespace _3DPPT_IMAGE.GDIImage
{
    internal static class ColorBlendExtend
    {
        /// <summary>
        /// Each channel, alpha included, moves ratio of the way to endColor and is truncated to a
        /// byte: red going from 0 to 255 at 0.5 gives 127.
        /// </summary>
        public static Color Lerp(this Color color, Color endColor, float ratio)
        {
            var sr = color.R;
            var sg = color.G;
            var sb = color.B;
            var sa = color.A;
            var t = (byte) (sr + (endColor.R - sr) * ratio);
            var t1 = (byte) (sg + (endColor.G - sg) * ratio);
            var t2 = (byte) (sb + (endColor.B - sb) * ratio);
            var t3 = (byte)(sa + (endColor.A - sa) * ratio);

            return Color.FromArgb(t3, t, t1, t2);
        }

        /// <summary>
        /// Scales each RGB channel to 0–1, raises it to the power 2.2 and keeps alpha unchanged:
        /// 128 becomes about 0.2195 × 255, truncated to 55.
        /// </summary>
        public static Color GammaCorrection(this Color color)
        {
            double sr = color.R / 255f;
            double sg = color.G / 255f;
            double sb = color.B / 255f;
            var t = (byte) (Math.Pow(sr, 2.2f) * 255);
            var t1 = (byte) (Math.Pow(sg, 2.2f) * 255);
            var t2 = (byte) (Math.Pow(sb, 2.2f) * 255);
            return Color.FromArgb(color.A, t, t1, t2);
        }

        public static bool HasAlpha(this ColorBlend colorBlend)
        {
            return colorBlend.Colors.Any(x => x.A < 255);
        }

        /// <summary>
        /// Copies every stop and, between neighbouring stops with different positions and different
        /// alpha, inserts level − 1 stops at fractions j / level. With level 4 between positions 0
        /// and 1, it adds stops at 0.25, 0.5 and 0.75. A level of 1 or less adds none, and
        /// Positions must be at least as long as Colors.
        /// </summary>
        public static ColorBlend Interpolation(this ColorBlend colorBlend, int level)
        {
            var colors = new System.Collections.Generic.List<Color>();
            var positions = new System.Collections.Generic.List<float>();

            for (var i = 0; i < colorBlend.Colors.Length; i++)
            {
                var curColor = colorBlend.Colors[i];
                var curAlpha = colorBlend.Positions[i];
                colors.Add(curColor);
                positions.Add(curAlpha);

                if (i == colorBlend.Colors.Length - 1)
                    continue;

                var nextAlpha = colorBlend.Positions[i + 1];
                if (curAlpha == nextAlpha)
                    continue;

                var nextColor = colorBlend.Colors[i + 1];
                if (nextColor.A == curColor.A)
                    continue;

                for (var j = 1; j < level; j++)
                {
                    var ratio = j * 1f / level;
                    var lerpColor = Lerp(curColor, nextColor, ratio);
                    var lerpAlpha = Mathf.Lerp(curAlpha, nextAlpha, ratio);

                    colors.Add(lerpColor);
                    positions.Add(lerpAlpha);
                }
            }

            var colorBlend1 = new ColorBlend();

            colorBlend1.Colors = colors.ToArray();
            colorBlend1.Positions = positions.ToArray();

            return colorBlend1;
        }
    }
}
