namespace MultiLoader.Data
{
    /// <summary>
    /// Where a texture is packed: the texture bundle's resource id and the texture's name in it.
    /// </summary>
    public class PackTextureInfo
    {
        public string ResourceId { get; set; }
        public string TextureName { get; set; }
        public string TexturePath { get; set; }

        public PackTextureInfo(string resourceId, string textureName, string texturePath)
        {
            ResourceId = resourceId;
            TextureName = textureName;
            TexturePath = texturePath;
        }
    }
}
