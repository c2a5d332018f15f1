/*
 * Carries the skeleton modifications gathered for a shoe and the resource ids they came from, and
 * can be copied into or restored from the character's data.
 */
using System.Collections.Generic;
using CommonUtility;

namespace HDAvatarEditer
{
    public struct ShoesSkeletonResult: ILoadedData, IResIdInfo
    {
        public string ShoeSkeletonGuid;
        public List<SkeletonModifyInfo> SkeletonModifyInfos;
        /// <summary>
        /// Name is always ShoesInfo; the setter discards its value.
        /// </summary>
        public string Name
        {
            get { return this.Type.ToString(); }
            set { }
        }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.ShoesInfo;
            }
        }


        public List<ResId> RelativeResIdList
        {
            get; set;
        }

        /// <summary>
        /// Stores a copy of this struct as a nullable value in C.Data.ShoeSkeleton.
        /// </summary>
        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.ShoeSkeleton=new System.Nullable<ShoesSkeletonResult>(this);
        }

        /// <summary>
        /// Leaves this unchanged when no shoe skeleton is stored; otherwise replaces every field.
        /// </summary>
        public void LoadFromCharacterData(CharacterBase C)
        {
            var data = C.Data.ShoeSkeleton;
            if (data.HasValue)
            {
                this = data.Value;
            }
        }



        /// <summary>
        /// Returns the list as stored, which is null if the proxy finished on a load error.
        /// </summary>
        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }
    }

}
