/*
 * Holds a Vector3 array of vertex deltas under Resid, naming DmapBytesLoaderWorker's full type as
 * the loader that produces it.
 */
using CommonUtility;
using UnityEngine;

namespace HDAvatarEditer
{
	public struct DmapByteResult : IResCache
	{
        public Vector3[] DeltaVertices;
        public ResId Resid { get; set; }

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo { resid = Resid, LoaderName = typeof(DmapBytesLoaderWorker).FullName };
        }
    }
}
