// Stands in for Unity's UnityEngine.Texture2D: a texture whose pixels live in memory, bottom row first, as Unity's do.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private static Texture2D s_Black;
        private static Texture2D s_White;

        internal Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// The mipChain and linear arguments are ignored and only one full-size pixel level is
        /// kept. In Unity, mipChain true allocates a whole mip chain, which GetRawTextureData also
        /// includes.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        public static Texture2D blackTexture
        {
            get { return s_Black ?? (s_Black = Filled(new Color32(0, 0, 0, 255))); }
        }

        public static Texture2D whiteTexture
        {
            get { return s_White ?? (s_White = Filled(new Color32(255, 255, 255, 255))); }
        }

        private static Texture2D Filled(Color32 colour)
        {
            Texture2D tex = new Texture2D(4, 4);
            for (int i = 0; i < tex.m_Pixels.Length; i++)
            {
                tex.m_Pixels[i] = colour;
            }
            return tex;
        }

        /// <summary>New blank (transparent black) pixels of that size.</summary>
        internal void Allocate(int width, int height)
        {
            m_Width = Math.Max(width, 0);
            m_Height = Math.Max(height, 0);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        /// <summary>What the texture's format keeps of a colour: no alpha in RGB24, alpha alone in Alpha8.</summary>
        private Color32 Stored(Color32 c)
        {
            if (format == TextureFormat.RGB24)
            {
                c.a = 255;
            }
            else if (format == TextureFormat.Alpha8)
            {
                c = new Color32(255, 255, 255, c.a);
            }
            return c;
        }

        private int Wrap(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                v %= size;
                return v < 0 ? v + size : v;
            }
            return v < 0 ? 0 : (v >= size ? size - 1 : v);
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return Color.clear;
            }
            return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        }

        /// <summary>Bilinear sample at normalised coordinates (texel centres at (i + 0.5) / size).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f;
            float fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Lerp(bottom, top, ty);
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = Stored(color);
            }
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, m_Width, m_Height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int col = 0; col < blockWidth; col++)
                {
                    result[row * blockWidth + col] = m_Pixels[(y + row) * m_Width + x + col];
                }
            }
            return result;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors.Length, blockWidth * blockHeight);
            for (int i = 0; i < blockWidth * blockHeight; i++)
            {
                m_Pixels[(y + i / blockWidth) * m_Width + x + i % blockWidth] = Stored(colors[i]);
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels32(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels32(Color32[] colors, int miplevel)
        {
            // miplevel is ignored and the colours always go to the full-size level, whereas Unity
            // writes them to the mip level given.
            SetPixels32(colors);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckLength(colors.Length, blockWidth * blockHeight);
            for (int i = 0; i < blockWidth * blockHeight; i++)
            {
                m_Pixels[(y + i / blockWidth) * m_Width + x + i % blockWidth] = Stored(colors[i]);
            }
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
            {
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + m_Width + " or " + y + " + " + blockHeight + " > " + m_Height + ")");
            }
        }

        private static void CheckLength(int given, int needed)
        {
            if (given < needed)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
        }

        /// <summary>Pixels are kept as set; nothing is uploaded.</summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>
        /// makeNoLongerReadable is ignored, so the pixels stay readable here. In Unity, true frees
        /// the CPU copy, and later pixel reads such as GetPixels fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>The pixels stay uncompressed (nothing is drawn).</summary>
        public void Compress(bool highQuality)
        {
        }

        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            Allocate(width, height);
            return true;
        }

        /// <summary>Copies a block of the active render texture (the screen, which shows nothing, reads as black) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        /// <summary>
        /// recalculateMipMaps is ignored because this stub keeps no mip levels to recalculate.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            for (int row = 0; row < (int)source.height; row++)
            {
                for (int col = 0; col < (int)source.width; col++)
                {
                    Color32 c = from == null ? new Color32(0, 0, 0, 255) : from.Read(sx + col, sy + row);
                    if (destX + col < m_Width && destY + row < m_Height)
                    {
                        m_Pixels[(destY + row) * m_Width + destX + col] = Stored(c);
                    }
                }
            }
        }

        private int BytesPerPixel
        {
            get { return format == TextureFormat.Alpha8 ? 1 : (format == TextureFormat.RGB24 ? 3 : 4); }
        }

        /// <summary>The pixels in the texture format's byte order.</summary>
        public byte[] GetRawTextureData()
        {
            int size = BytesPerPixel;
            byte[] data = new byte[m_Pixels.Length * size];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                int o = i * size;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }

        /// <summary>Fills the pixels from bytes in the texture format's order.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            int size = BytesPerPixel;
            if (data.Length < m_Pixels.Length * size)
            {
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            }
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * size;
                switch (format)
                {
                    case TextureFormat.Alpha8: m_Pixels[i] = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.RGB24: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: m_Pixels[i] = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: m_Pixels[i] = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    default: m_Pixels[i] = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
            }
        }

        public void LoadRawTextureData(IntPtr data, int size)
        {
            byte[] bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            LoadRawTextureData(bytes);
        }
    }
}
