using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Paints a brush onto one texture: the brush's shape, Size pixels wide and turned by the
    /// angle, centred on a texture coordinate.
    /// </summary>
    public class P3D_Painter
    {
        /// <summary>
        /// Gives a pixel's new colour from its colour, its place in the brush shape (0..1) and
        /// the brush opacity.
        /// </summary>
        public delegate Color PaintOperation(Color current, Vector2 shapeCoord, float opacity);

        private readonly Texture2D canvas;
        private P3D_Brush brush;

        public P3D_Painter(Texture2D canvas)
        {
            this.canvas = canvas;
        }

        public void SetBrush(P3D_Brush brush)
        {
            this.brush = brush;
        }

        /// <summary>
        /// uv is the texture coordinate (0..1) of the brush centre; angle in radians.
        /// </summary>
        public void Paint(Vector2 uv, float angle)
        {
            if (canvas == null || brush == null)
                return;
            PaintOperation operation = brush.Create();
            if (operation == null)
                return;
            float angleSum = angle + brush.Angle;
            float cos = Mathf.Cos(-angleSum), sin = Mathf.Sin(-angleSum);
            Vector2 size = brush.Size;
            float cx = uv.x * canvas.width, cy = uv.y * canvas.height;
            float reach = Mathf.Sqrt(size.x * size.x + size.y * size.y) / 2;
            int minX = Mathf.Max(0, Mathf.FloorToInt(cx - reach)), maxX = Mathf.Min(canvas.width - 1, Mathf.CeilToInt(cx + reach));
            int minY = Mathf.Max(0, Mathf.FloorToInt(cy - reach)), maxY = Mathf.Min(canvas.height - 1, Mathf.CeilToInt(cy + reach));
            bool painted = false;
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    float dx = x + 0.5f - cx, dy = y + 0.5f - cy;
                    float sx = (dx * cos - dy * sin) / size.x + 0.5f;
                    float sy = (dx * sin + dy * cos) / size.y + 0.5f;
                    if (sx < 0 || sx > 1 || sy < 0 || sy > 1)
                        continue;
                    canvas.SetPixel(x, y, operation(canvas.GetPixel(x, y), new Vector2(sx, sy), brush.Opacity));
                    painted = true;
                }
            }
            if (painted)
            {
                canvas.Apply();
            }
        }
    }
}
