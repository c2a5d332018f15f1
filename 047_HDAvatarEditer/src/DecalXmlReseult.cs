
namespace HDAvatarEditer
{
    /// <summary>
    /// Cached decal definition, reloaded through DecalXmlLoaderWorker.
    /// </summary>
    public struct DecalXmlReseult :  IResCache
    {
        public ResId Resid { get; set; }
        public DecalInfo info;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo { resid = Resid, LoaderName = typeof(DecalXmlLoaderWorker).FullName };
        }

	}
}
