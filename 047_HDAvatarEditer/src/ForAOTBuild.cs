/*
 * Declares static fields that are never assigned here. Each is typed as a closed generic List over
 * one configuration type, or as a single value of such a type, so every one of those constructed
 * types is named in the assembly's metadata.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ForAOTBuild
    {
        /// <summary>
        /// RoleStyleConfig.LoadArrayFromXMLNode creates a List of an element type only through
        /// MakeGenericType, and several of these element types are array field types it reads.
        /// </summary>
        public static List<string> _unusedStringArray;
        public static List<SkinMatInfo> _unusedSkinMatInfoArray;
        public static List<DefaultPartInfo> _unusedDefaultPartInfoArray;
        public static List<RoleMatsInfo> _unusedRoleMatsInfoArray;
        public static List<BoneRetargetInfo> _unusedBoneRetargetInfoArray;

        public static List<BonAjustConfig> _unusedBonAjustConfigArray;
        public static List<RolePartDescriptor> _unusedRolePartDescriptorArray;
        public static List<SkeletonMes> _unusedSkeletonMesArray;
        public static List<SlotShaderInfo> _unusedSlotShaderInfoArray;

        public static ResToLoaderInfo _unusedResToLoaderInfo;
        public static List<ResToLoaderInfo> _unusedResToLoaderInfoArray;

        public static ResId _unusedResId;
        public static List<ResId> _unusedResIdArray;

        //Just for aotprofile
        public static RelativePartInfo _unusedRelativePartInfo;
        public static List<SubPartInfos> _unusedSubPartInfosArray;
        
    }
}
