namespace MultiLoader.Data
{
    /// <summary>
    /// The packed near (direction) and far (colour) maps of one lightmap of a scene.
    /// </summary>
    public class LightmapInfo
    {
        public PackTextureInfo NearLightMap { get; set; }
        public PackTextureInfo FarLgihtMap { get; set; }

        public LightmapInfo(PackTextureInfo nearLightMap, PackTextureInfo farLgihtMap)
        {
            NearLightMap = nearLightMap;
            FarLgihtMap = farLgihtMap;
        }
    }
}
