// The 3D text engine's own atlas packer for 2D glyph bitmaps (its missing file, written from its callers).
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class UITexturePacker
    {
        /// <summary>
        /// Lays the glyph bitmaps out in rows with padding between them, doubling the texture
        /// (up to maxSize) until they fit, writes them into it (white, the glyph's grey as alpha)
        /// and gives each glyph's place as a 0..1 rectangle; null when they do not fit.
        /// </summary>
        public static Rect[] PackTextures(Texture2D texture, List<Font2DChar> chars, int width, int height, int padding, int maxSize)
        {
            width = Mathf.Max(width, 1);
            height = Mathf.Max(height, 1);
            var places = new Vector2[chars.Count];
            while (!Layout(chars, width, height, padding, places))
            {
                if (width >= maxSize && height >= maxSize)
                {
                    return null;
                }
                if (width <= height)
                {
                    width = Mathf.Min(width * 2, maxSize);
                }
                else
                {
                    height = Mathf.Min(height * 2, maxSize);
                }
            }
            if (texture.width != width || texture.height != height)
            {
                texture.Resize(width, height);
            }
            var pixels = new Color32[width * height];
            var rects = new Rect[chars.Count];
            for (int i = 0; i < chars.Count; i++)
            {
                Font2DChar c = chars[i];
                int px = (int)places[i].x, py = (int)places[i].y;
                for (int y = 0; y < c.height; y++)
                {
                    for (int x = 0; x < c.width; x++)
                    {
                        byte alpha = c.buffer == null || y * c.width + x >= c.buffer.Length ? (byte)0 : c.buffer[y * c.width + x];
                        // FreeType rows run top down, the texture's bottom up.
                        pixels[(py + c.height - 1 - y) * width + px + x] = new Color32(255, 255, 255, alpha);
                    }
                }
                rects[i] = new Rect((float)px / width, (float)py / height, (float)c.width / width, (float)c.height / height);
            }
            texture.SetPixels32(pixels);
            texture.Apply();
            return rects;
        }

        private static bool Layout(List<Font2DChar> chars, int width, int height, int padding, Vector2[] places)
        {
            int x = padding, y = padding, rowHeight = 0;
            for (int i = 0; i < chars.Count; i++)
            {
                int w = chars[i].width, h = chars[i].height;
                if (x + w + padding > width)
                {
                    x = padding;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                if (x + w + padding > width || y + h + padding > height)
                {
                    return false;
                }
                places[i] = new Vector2(x, y);
                x += w + padding;
                rowHeight = Mathf.Max(rowHeight, h);
            }
            return true;
        }
    }
}
