// The Unity build of ZXing.Net's Color32Renderer, which the ZXing.Net package lacks: a bit matrix as Color32 pixels.
using UnityEngine;
using ZXing.Common;

namespace ZXing.Rendering
{
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        private static readonly Color32 Foreground = new Color32(0, 0, 0, 255);
        private static readonly Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        /// <summary>
        /// One pixel a module, row after row: a set bit is black, a clear one white.
        /// </summary>
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            Color32[] pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    pixels[y * matrix.Width + x] = matrix[x, y] ? Foreground : Background;
                }
            }
            return pixels;
        }
    }
}
