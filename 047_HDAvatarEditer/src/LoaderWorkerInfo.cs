/*
 * Input record for the loader workers: holds the resource id they start from, and GetLoaderInfo
 * returns a freshly constructed ResToLoaderInfo.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public struct LoaderWorkerInfo: IResCache
    {
        public ResId Resid { get; set; }
        public LoaderWorkerInfo( ResId InResid, string InCacheName = "")
        {
            Resid = InResid;
        }

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo();
        }
    }
}
