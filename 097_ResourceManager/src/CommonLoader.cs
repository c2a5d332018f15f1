/*
 * Loads an NDR resource category by requesting the resource list for the category's nd_Code from
 * ResTransferCompontent.Instance, then passing the reply, the category and the observer to the
 * inherited GetResult.
 */
using CommonUtility;
using ResTransfer;
using UnityEngine;
using System;
using UniRx;

namespace ResourceManager
{
    public class CommonLoader : NDRLoader
    {
        public CommonLoader(CommonLoaderSettings settings) : base(settings)
        {
            this.m_setting = settings;
        }

        public override void LoadResCategory(NDRCategoryData category, IObserver<int> observer)
        {
            ResTransferCompontent.Instance.GetResListByCategory(category.nd_Code, "", 0, 500, (ResListInfoData result) => { GetResult(category, result, observer); }, NDR_CategoryUtility.ResStatus, "Org/nd/OWNER");
        }
    }

}
