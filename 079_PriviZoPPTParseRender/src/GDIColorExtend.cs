/*
 * Extension helpers for System.Drawing colors and gradient blends. Lerp mixes two colors channel
 * by channel. Interpolation uses Lerp to insert extra stops between neighbouring ColorBlend stops
 * whose alpha differs, so a gradient with changing transparency gets more and finer steps.
 * GammaCorrection raises the RGB channels to the power 2.2 and keeps alpha. HasAlpha reports
 * whether any stop is less than fully opaque.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UnityEngine;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Color Extension Method
    /// </summary>
    static class GDIColorExtend
    {
        /// <summary>
        /// Lerp the color 
        /// </summary>
        /// <param name="color"></param>
        /// <param name="endColor"></param>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static System.Drawing.Color Lerp(this System.Drawing.Color color, System.Drawing.Color endColor, float ratio)
        {
            int r = color.R;
            int g = color.G;
            int b = color.B;
            int a = color.A;

            // Each channel moves ratio of the way toward endColor, so R going from 100 to 200 at
            // ratio 0.25 gives 125. The byte cast drops the fraction. Ratio is meant to stay
            // within 0..1 so every channel stays within 0..255.
            int r2 = (byte)(r + (endColor.R - r) * ratio);
            int g2 = (byte)(g + (endColor.G - g) * ratio);
            int b2 = (byte)(b + (endColor.B - b) * ratio);
            int a2 = (byte)(a + (endColor.A - a) * ratio);

            return System.Drawing.Color.FromArgb(a2, r2, g2, b2);
        }

        /// <summary>
        /// Gamma correction
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Drawing.Color GammaCorrection(this System.Drawing.Color color)
        {
            float r0 = color.R / 255f;
            float g0 = color.G / 255f;
            float b0 = color.B / 255f;

            // Each channel is scaled to 0..1, raised to 2.2 and scaled back, which darkens
            // midtones. For example 128 becomes about 0.2195 × 255 and is truncated to 55, while 0
            // and 255 are unchanged.
            byte r1 = (byte)(Math.Pow(r0, 2.2f) * 255);
            byte g1 = (byte)(Math.Pow(g0, 2.2f) * 255);
            byte b1 = (byte)(Math.Pow(b0, 2.2f) * 255);
            return System.Drawing.Color.FromArgb(color.A, r1, g1, b1);
        }

        public static bool HasAlpha(this ColorBlend colorBlend)
        {
            // True as soon as any stop has an alpha below 255.
            return colorBlend.Colors.Any(x => x.A < 255);
        }

        /// <summary>
        /// level is the number of equal steps between two stops. Each qualifying gap gets level - 1
        /// new stops, and a level of 1 or less adds none.
        /// </summary>
        public static ColorBlend Interpolation(this ColorBlend colorBlend, int level)
        {
            List<System.Drawing.Color> colors = new List<System.Drawing.Color>();
            List<float> positions = new List<float>();

            // Positions must be at least as long as Colors, because both arrays are read with the
            // same index.
            for (int i = 0; i < colorBlend.Colors.Length; i++)
            {
                var color = colorBlend.Colors[i];
                var pos = colorBlend.Positions[i];
                colors.Add(color);
                positions.Add(pos);

                // The last stop has no successor, so the loop ends right after copying it.
                if (i == colorBlend.Colors.Length - 1) break;

                var nextPos = colorBlend.Positions[i+1];
                // Stops that share a position or an alpha are copied as they are. Only a change in
                // alpha adds extra stops, even when RGB differs.
                if (pos == nextPos) continue;
                var nextColor = colorBlend.Colors[i + 1];
                if (nextColor.A == color.A) continue;

                for (int j = 1; j < level; j++)
                {
                    // With level 4 between positions 0 and 1, the ratios 0.25, 0.5 and 0.75 add
                    // stops at those positions, with colors a quarter, half and three quarters of
                    // the way along.
                    float ratio = j * 1f / level;
                    var interpolationColor = Lerp(color, nextColor, ratio);
                    var interpolationPos = Mathf.Lerp(pos, nextPos, ratio);
                    colors.Add(interpolationColor);
                    positions.Add(interpolationPos);
                }



            }
            // A new ColorBlend is built and returned; the input blend is left unchanged.
            var blend = new ColorBlend();
            blend.Colors = colors.ToArray();
            blend.Positions = positions.ToArray();  
            return blend;
        }

    }
}
