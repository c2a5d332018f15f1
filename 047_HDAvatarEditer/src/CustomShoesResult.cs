/*
 * Holds a loaded custom shoe under Resid and names CustomShoeLoaderWorker's full type as its
 * loader; the shown loader fills only Resid, PartModel and DmapDatas.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using CommonUtility;

namespace HDAvatarEditer
{
    public struct CustomShoesResult: IResCache
    {
        public ResId Resid { get; set; }
        public List<DmapByteInfo> DmapDatas;
        public GameObject PartModel;
        public string PartName;
        public string ShoesType;
        public string DetailInfo;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo { resid = Resid, LoaderName = typeof(CustomShoeLoaderWorker).FullName };
        }

    }
}
