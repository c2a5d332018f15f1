// Stands in for Unity's UnityEngine.RenderTextureDescriptor: the settings a RenderTexture is made from.
namespace UnityEngine
{
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) : this(width, height, RenderTextureFormat.Default)
        {
        }

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat) : this()
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
        }

        public int width { get; set; }

        public int height { get; set; }

        public RenderTextureFormat colorFormat { get; set; }

        public bool sRGB { get; set; }
    }
}
