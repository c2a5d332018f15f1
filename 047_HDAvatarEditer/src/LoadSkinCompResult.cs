/*
 * Holds a list of skin compensation entries, and reports no related resource ids (always null).
 */
using System.Collections.Generic;

namespace HDAvatarEditer
{

	public struct LoadSkinCompResult : IResIdInfo
    {
        public List<SkinCompensationInfo> skinCompList;
        public List<ResId> GetRelativeIds()
        {
            return null;
        }
    }
}
