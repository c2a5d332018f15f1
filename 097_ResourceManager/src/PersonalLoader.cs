/*
 * Loads the personal resource category: it reuses NDRLoader's caching and thumbnail logic and only
 * replaces the list request with one scoped to the current user as owner, whose reply goes to
 * GetResult.
 */
using CommonUtility;
using System;
using UnityEngine;
using UniRx;

namespace ResourceManager
{
    public class PersonalLoader : NDRLoader
    {

        public PersonalLoader(PersonalLoaderSettings settings) : base(settings)
        {
            m_setting = settings;
        }
        public override void LoadResCategory(NDRCategoryData category, IObserver<int> observer)
        {
            // The request filters on the category's nd_Code and an owner path built from
            // CommitToNDR.userId; the reply is routed to GetResult with the same category and
            // observer.
            ResTransfer.ResTransferCompontent.Instance.GetResListByCategory(category.nd_Code, "", 0, 500,
                (result) => GetResult(category, result, observer),
                NDR_CategoryUtility.ResStatus, string.Format("User/{0}/OWNER", CommitToNDR.userId));
        }


        public override string GetOneObjectResID(int index, string keyWord, out int typeFlag)
        {
            string uuid = base.GetOneObjectResID(index, keyWord, out typeFlag);
            typeFlag = Flag;
            return uuid;
        }
        public override string GetOneObjectResID(int index, out int typeFlag)
        {
            string uuid = base.GetOneObjectResID(index, out typeFlag);
            typeFlag = Flag;
            return uuid;
        }
    }
}
