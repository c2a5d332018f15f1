// Stands in for Unity's UnityEngine.RenderTexture: a texture that cameras and Graphics.Blit would draw into. Nothing is
// rendered; it holds the pixels that Blit and CopyTexture copy into it, for Texture2D.ReadPixels to read back.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Constructors drop depth and readWrite, which Unity's RenderTexture keeps as its depth and
    /// sRGB settings.
    /// </summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        private Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
        }

        /// <summary>
        /// desc.sRGB is dropped here, while Unity's constructor applies it.
        /// </summary>
        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, 0, desc.colorFormat)
        {
        }

        /// <summary>The render target that ReadPixels reads from; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        public RenderTextureFormat format { get; set; }

        public int antiAliasing { get; set; } = 1;

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0, RenderTextureFormat.Default);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return GetTemporary(width, height, depthBuffer, format, RenderTextureReadWrite.Default, 1);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return GetTemporary(width, height, depthBuffer, format, readWrite, 1);
        }

        /// <summary>A released temporary of the same size and format when there is one, else a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
        {
            // Matches on size, format and antiAliasing only; Unity's pool also matches depth and
            // read/write mode.
            foreach (RenderTexture free in s_FreeTemporaries)
            {
                if (free.m_Width == width && free.m_Height == height && free.format == format && free.antiAliasing == antiAliasing)
                {
                    s_FreeTemporaries.Remove(free);
                    return free;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format, readWrite) { antiAliasing = antiAliasing };
        }

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            return GetTemporary(desc.width, desc.height, 0, desc.colorFormat);
        }

        /// <summary>
        /// Kept until taken again, while Unity destroys temporaries left unused for a few frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_FreeTemporaries.Contains(temp))
            {
                s_FreeTemporaries.Add(temp);
            }
        }

        /// <summary>Frees the pixels; the texture is remade blank when used again.</summary>
        public void Release()
        {
            m_Pixels = null;
        }

        /// <summary>
        /// An unfilled or released texture reads as transparent black here; Unity leaves its
        /// contents undefined.
        /// </summary>
        internal Color32 Read(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height)
            {
                return new Color32(0, 0, 0, 0);
            }
            return m_Pixels[y * m_Width + x];
        }

        internal void Fill(Color32 colour)
        {
            m_Pixels = new Color32[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = colour;
            }
        }

        /// <summary>Fills this texture from another texture's pixels, stretched to fit (nearest pixel).</summary>
        internal void CopyFrom(Texture source)
        {
            if (source == null || source == this || m_Width <= 0 || m_Height <= 0 || source.width <= 0 || source.height <= 0)
            {
                return;
            }
            Color32[] pixels = new Color32[m_Width * m_Height];
            Texture2D fromTexture = source as Texture2D;
            RenderTexture fromTarget = source as RenderTexture;
            for (int y = 0; y < m_Height; y++)
            {
                int sy = y * source.height / m_Height;
                for (int x = 0; x < m_Width; x++)
                {
                    int sx = x * source.width / m_Width;
                    pixels[y * m_Width + x] = fromTexture != null ? fromTexture.m_Pixels[sy * fromTexture.width + sx] : (fromTarget != null ? fromTarget.Read(sx, sy) : new Color32(0, 0, 0, 0));
                }
            }
            m_Pixels = pixels;
        }
    }
}
