/*
 * Builds the painter's per-pixel delegates. Each factory captures a colour or direction along with
 * the brush textures, and returns a function that maps a pixel's current colour, brush coordinate
 * and opacity to a new colour. Weight gives every mode the same blend factor, and the modes differ
 * only in how they mix by it.
 */
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// The per-pixel operations of the brush blend modes. The shape's alpha at the pixel's place
    /// in the brush (times the detail texture's, times the opacity) weighs the change.
    /// </summary>
    public static class P3D_PaintOperation
    {
        private static float Weight(Texture2D shape, Texture2D detail, Vector2 detailScale, Vector2 shapeCoord, float opacity)
        {
            // A missing texture counts as alpha 1, and the detail texture is sampled at the
            // coordinate times detailScale. Opacity 0.5 with shape alpha 0.8 and detail alpha 1
            // gives 0.4.
            float weight = opacity;
            if (shape != null)
            {
                weight *= shape.GetPixelBilinear(shapeCoord.x, shapeCoord.y).a;
            }
            if (detail != null)
            {
                weight *= detail.GetPixelBilinear(shapeCoord.x * detailScale.x, shapeCoord.y * detailScale.y).a;
            }
            return weight;
        }

        public static P3D_Painter.PaintOperation AlphaBlend(Color color, Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            return (current, coord, opacity) =>
            {
                // The colour's own alpha scales the weight too, and the new alpha follows the over
                // rule: current 0.5 with w 0.4 gives 0.5 + 0.5 × 0.4 = 0.7.
                float w = Weight(shape, detail, detailScale, coord, opacity) * color.a;
                Color rgb = Color.Lerp(current, color, w);
                rgb.a = current.a + (1 - current.a) * w;
                return rgb;
            };
        }

        public static P3D_Painter.PaintOperation AlphaBlendRgb(Color color, Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            return (current, coord, opacity) =>
            {
                float w = Weight(shape, detail, detailScale, coord, opacity) * color.a;
                Color rgb = Color.Lerp(current, color, w);
                // The colour mix is the same as AlphaBlend, but the pixel's alpha is kept.
                rgb.a = current.a;
                return rgb;
            };
        }

        public static P3D_Painter.PaintOperation AlphaErase(Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            return (current, coord, opacity) =>
            {
                float w = Weight(shape, detail, detailScale, coord, opacity);
                // Only alpha is scaled down: w 1 clears it and w 0.25 keeps three quarters, while
                // the colour channels stay.
                current.a = current.a * (1 - w);
                return current;
            };
        }

        public static P3D_Painter.PaintOperation AdditiveBlend(Color color, Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            // All four channels, alpha included, add the weighted colour, and nothing here clamps
            // the sum.
            return (current, coord, opacity) => current + color * Weight(shape, detail, detailScale, coord, opacity);
        }

        public static P3D_Painter.PaintOperation SubtractiveBlend(Color color, Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            // This mirrors the additive mode, and nothing here keeps the results from going below
            // 0.
            return (current, coord, opacity) => current - color * Weight(shape, detail, detailScale, coord, opacity);
        }

        /// <summary>
        /// Writes the direction into a normal map pixel (x and y from -1..1 to 0..1).
        /// </summary>
        public static P3D_Painter.PaintOperation NormalBlend(Vector2 direction, Texture2D shape, Texture2D detail, Vector2 detailScale)
        {
            // The normal colour is computed once per factory call, with z and alpha fixed at 1;
            // for example, direction (1, 0) gives (1, 0.5, 1, 1).
            Color normal = new Color(direction.x * 0.5f + 0.5f, direction.y * 0.5f + 0.5f, 1, 1);
            return (current, coord, opacity) => Color.Lerp(current, normal, Weight(shape, detail, detailScale, coord, opacity));
        }
    }
}
