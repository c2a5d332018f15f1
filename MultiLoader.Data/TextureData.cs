namespace MultiLoader.Data
{
    /// <summary>
    /// A texture a package uses: where it is packed, its import size limit and its width.
    /// </summary>
    public class TextureData
    {
        public PackTextureInfo packTextureInfo;
        public int importMaxSize;
        public int width;

        public TextureData(PackTextureInfo packTextureInfo, int importMaxSize, int width)
        {
            this.packTextureInfo = packTextureInfo;
            this.importMaxSize = importMaxSize;
            this.width = width;
        }
    }
}
