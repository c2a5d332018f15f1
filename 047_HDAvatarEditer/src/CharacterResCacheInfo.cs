/*
 * Bundles one cache group per kind of character resource and gathers the loader entries of all of
 * them into one list. GetResLoaderInfos finds the groups by reflection over public fields rather
 * than from a fixed list. A newly added public field whose value implements IResCacheInfo is
 * picked up without further changes, while private fields and properties are never visited.
 */
using System.Collections.Generic;
using System.Reflection;

namespace HDAvatarEditer
{
    public class CharacterResCacheInfo
    {
        public CharacterResCacheGroup<BodyPartResult> PartModelReses = new CharacterResCacheGroup<BodyPartResult>();
        public CharacterResCacheGroup<DecalXmlReseult> DecalXmlReses = new CharacterResCacheGroup<DecalXmlReseult>();
        public CharacterResCacheGroup<TexLoadResult> TexReses = new CharacterResCacheGroup<TexLoadResult>();        
        /// <summary>
        /// Held outside any group, this contributes to GetResLoaderInfos only if its boxed value
        /// implements IResCacheInfo.
        /// </summary>
        public SkeletonResult? SkeletonRes = null;
        public CharacterResCacheGroup<MatResultInfo> MatsReses = new CharacterResCacheGroup<MatResultInfo>();
        public CharacterResCacheGroup<SubpartResult> SubpartReses = new CharacterResCacheGroup<SubpartResult>();
        public CharacterResCacheGroup<MorphResult> MorphReses = new CharacterResCacheGroup<MorphResult>();
        public CharacterResCacheGroup<SlotResultInfo> SlotReses = new CharacterResCacheGroup<SlotResultInfo>();
        public CharacterResCacheGroup<DmapBoneResult> DmapBoneAdjusts = new CharacterResCacheGroup<DmapBoneResult>();
        public CharacterResCacheGroup<DmapByteResult> DmapByteInfos = new CharacterResCacheGroup<DmapByteResult>();
        public CharacterResCacheGroup<CustomShoesResult> ShoesReses = new CharacterResCacheGroup<CustomShoesResult>();
        public CharacterResCacheGroup<SkinColorResult> SkinColorInfos = new CharacterResCacheGroup<SkinColorResult>();
        public CharacterResCacheGroup<BodyPartRealtiveBWinfo> BpartReletiveBWinfos = new CharacterResCacheGroup<BodyPartRealtiveBWinfo>();
        public CharacterResCacheGroup<BodyPartRealtiveSkeletoninfo> BpartReletiveSkeletonInfos = new CharacterResCacheGroup<BodyPartRealtiveSkeletoninfo>();
        public CharacterResCacheGroup<TexMaskLoadResult> TexMaskReses = new CharacterResCacheGroup<TexMaskLoadResult>();
        public CharacterResCacheGroup<ShoesBoneResult> ShoesLiftBoneDatas = new CharacterResCacheGroup<ShoesBoneResult>();

        public List<ResToLoaderInfo> GetResLoaderInfos()
        {
            List<ResToLoaderInfo> loadUrlList = new List<ResToLoaderInfo>();
            // GetFields with no binding flags returns only public fields. .NET does not promise
            // declaration order here, so the order of groups in the result is not fixed.
            FieldInfo[] myFields = this.GetType().GetFields();
            foreach (FieldInfo fieldInfo in myFields)
            {                
                object value = fieldInfo.GetValue(this);
                // A null SkeletonRes boxes to null and is skipped here.
                if (value == null)
                {
                    continue;
                }

                // Values of any other type fail the cast and add nothing.
                IResCacheInfo cacheItem = value as IResCacheInfo;
                if(cacheItem != null)
                {
                    List<ResToLoaderInfo> subList= cacheItem.GetCacheGroupResInfo();
                    // Null or empty group results are skipped, so only real entries are appended.
                    if (subList != null && subList.Count > 0)
                    {
                        loadUrlList.AddRange(subList);
                    }                   
                }
            }
            return loadUrlList;
        }
    }
}
