/*
 * Holds a loaded body part's model, dmap blobs and morph edits under Resid, and names
 * BodyPartLoaderWorker's full type name as its loader.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonUtility;


namespace HDAvatarEditer
{
    public struct BodyPartResult : IResCache
    {
        public ResId Resid { get; set; }

        public GameObject PartModel;
        public List<DmapByteInfo> DmapInfos;
        public List<MorphBSInfo> MorphToModify;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo { resid = Resid, LoaderName = typeof(BodyPartLoaderWorker).FullName };
        }

    }
}
