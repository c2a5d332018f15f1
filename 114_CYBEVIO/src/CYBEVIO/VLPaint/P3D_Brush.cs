/*
 * Turns a serializable brush description into a paint operation. Create picks one
 * P3D_PaintOperation factory by the Blend field and passes it the fields that mode needs: Color,
 * or Direction for normal blending, plus Shape, Detail and DetailScale. Create does not read Name,
 * Opacity, Size or Angle.
 */
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    [System.Serializable]
    public class P3D_Brush
    {
        public string       Name = "Default";
        /// <summary>
        /// Range only limits the Inspector slider; a value assigned from code is not clamped.
        /// </summary>
        [Range(0, 1)]
        public float        Opacity = 1.0f;
        public Vector2      Size = new Vector2(10.0f, 10.0f);
        /// <summary>
        /// Limited in the Inspector to -π..π, about -3.14 to 3.14.
        /// </summary>
        [Range(-Mathf.PI, Mathf.PI)]
        public float        Angle;
        public P3D_BlendMode Blend;
        public Color        Color = Color.white;
        /// <summary>
        /// Only the NormalBlend case reads Direction, and there it takes the place of Color.
        /// </summary>
        public Vector2      Direction;
        public Texture2D    Shape;
        public Texture2D    Detail;
        public Vector2      DetailScale = new Vector2(0.5f, 0.5f);

        public P3D_Painter.PaintOperation Create()
        {
            P3D_Painter.PaintOperation paintOperation = null;

            // A Blend value with no matching case leaves paintOperation null, so Create can return
            // null.
            switch (Blend)
            {
                case P3D_BlendMode.AlphaBlend:
                    {
                        paintOperation = P3D_PaintOperation.AlphaBlend(Color, Shape, Detail, DetailScale);
                    }
                    break;

                case P3D_BlendMode.AlphaBlendRgb:
                    {
                        paintOperation = P3D_PaintOperation.AlphaBlendRgb(Color, Shape, Detail, DetailScale);
                    }
                    break;

                case P3D_BlendMode.AlphaErase:
                    {
                        // Erasing takes no colour; only the shape and detail textures and
                        // DetailScale are passed.
                        paintOperation = P3D_PaintOperation.AlphaErase(Shape, Detail, DetailScale);
                    }
                    break;

                case P3D_BlendMode.AdditiveBlend:
                    {
                        paintOperation = P3D_PaintOperation.AdditiveBlend(Color, Shape, Detail, DetailScale);
                    }
                    break;

                case P3D_BlendMode.SubtractiveBlend:
                    {
                        paintOperation = P3D_PaintOperation.SubtractiveBlend(Color, Shape, Detail, DetailScale);
                    }
                    break;

                case P3D_BlendMode.NormalBlend:
                    {
                        paintOperation = P3D_PaintOperation.NormalBlend(Direction, Shape, Detail, DetailScale);
                    }
                    break;
            }

            return paintOperation;
        }
    }
}
