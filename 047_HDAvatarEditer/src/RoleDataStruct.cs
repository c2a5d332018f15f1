/*
 * Value types and small classes that describe an avatar's resources and colour edits. ResId names
 * a resource by a local name, a network guid or both, and the colour structs nest from a part's
 * materials down to per-area colours and mask layouts. ComposeChannel maps names to channel
 * indexes and adds morph frames to meshes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// A resource id in which either name may be empty; GetLocalOrNetGuid prefers the local name.
    /// </summary>
    public struct ResId
    {
        public string LocalResName;
        public string Netguid;
        public string ResType;
        public ResId(string Netid, string localid,string InResType = "assetbundle")
        {
            Netguid = Netid;
            LocalResName = localid;
            ResType = InResType;
        }

        public string GetidInfoforPrint()
        {
            return string.Format("Netguid: {0} LocalResName: {1} ", Netguid, LocalResName);
        }
        /// <summary>
        /// Returns the local name when it is set, otherwise the network guid; with both empty it
        /// logs and returns "".
        /// </summary>
        public string GetLocalOrNetGuid()
        {
            if (!string.IsNullOrEmpty(LocalResName))
                return LocalResName;
            else if (!string.IsNullOrEmpty(Netguid))
                return Netguid;
            else
            {
                Debug.Log("当前的resid 是empty！！！！");
                return "";
            }
        }
        /// <summary>
        /// The ids as a list of their own, in the same order.
        /// </summary>
        public static List<ResId> ResId2List(IEnumerable<ResId> ids)
        {
            return ids == null ? new List<ResId>() : new List<ResId>(ids);
        }

        /// <summary>
        /// True only when both names are null or empty; ResType is not considered.
        /// </summary>
        public bool isEmpty()
        {
            return string.IsNullOrEmpty(Netguid) && string.IsNullOrEmpty(LocalResName);
        }

        public bool Equal(Predicate<ResId> pre)
        {
            return pre(this);
        }

        /// <summary>
        /// Matches when the argument's non-empty LocalResName equals this one's, or its non-empty
        /// Netguid equals this one's, compared ordinally. Only the argument's fields are checked
        /// for emptiness, so an argument with both names empty never matches. Ids with the same
        /// local name but different guids still match, e.g. ("", "Coat01") against ("g1", "Coat01")
        /// is true.
        /// </summary>
        public bool Equal(ResId id)
        {
            if (!string.IsNullOrEmpty(id.LocalResName) && id.LocalResName.Equals(LocalResName, StringComparison.Ordinal) || (!string.IsNullOrEmpty(id.Netguid) && id.Netguid.Equals(Netguid, StringComparison.Ordinal)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compares only LocalResName and ignores Netguid; false when either side is null or empty.
        /// </summary>
        public bool Equal(string LocalName)
        {
            if (!string.IsNullOrEmpty(LocalResName) && !string.IsNullOrEmpty(LocalName) && LocalResName.Equals(LocalName, StringComparison.Ordinal))
                return true;
            else
                return false;
        } 

    }

    /// <summary>
    /// Ties one material slot's main texture to its colour mask texture, the mask's resource id and
    /// its mask layout.
    /// </summary>
    public class ColorRangeInfo
    {

        /// <summary>
        /// 当前材质的索引
        /// </summary>
        public int MatIndex;
        /// <summary>
        /// 材质上的原有纹理
        /// </summary>
        public Texture2D mainTex;
        /// <summary>
        /// 纹理颜色遮罩
        /// </summary>
        public Texture2D colorMask;

        /// <summary>
        /// 纹理颜色遮罩ResId
        /// </summary>
        public ResId MaskTexResid;
        /// <summary>
        /// 多少以及如何进行遮罩
        /// </summary>
        public AreaMaskInfo maskInfo;
        /// <summary>
        /// The name of the part model whose material this is.
        /// </summary>
        public string meshName;

        /// <summary>
        /// meshName is not set here and stays null until it is assigned.
        /// </summary>
        public ColorRangeInfo(int InMatIndex,Texture2D InMainTexture,Texture2D InMaskTexture,AreaMaskInfo InMaskInfo, ResId InMaskTexResID)
        {
            MatIndex = InMatIndex;
            mainTex = InMainTexture;
            colorMask = InMaskTexture;
            maskInfo = InMaskInfo;
            MaskTexResid = InMaskTexResID;
        }
    }

    /// <summary>
    /// CharacterInfo parses a part's ExtraRoleMatColorInfos JSON into a list of these and reads
    /// MatIndex to find colour mask names.
    /// </summary>
    public struct RoleMatColorInfo
    {

        public string PartName;

        /// <summary>
        /// 当前材质的索引
        /// </summary>
        public int MatIndex;

        public string ColorMaskName;
        /// <summary>
        /// 材质的列表
        /// </summary>
        public List<MatColorInfo> ColorInfos;

        public RoleMatColorInfo(string InPartName,int InMatIndex, List<MatColorInfo> InColorInfo,string InColorMaskName)
        {
            PartName = InPartName;
            MatIndex = InMatIndex;
            ColorInfos = InColorInfo;
            ColorMaskName = InColorMaskName;
        }
    }

    public struct MatColorInfo
    {

        public string MatTexLocalName;
        public string ProPertyName;
        public string MaskTexLocalName;
        public List<AreaIDColorInfo> ColorModifyInfo;
        public AreaMaskInfo MaskAreaInfo;

        public MatColorInfo(string InMatTexName,string InProPertyName,string InMaskTexName, List<AreaIDColorInfo> InColorModifyInfo,AreaMaskInfo InMaskAreaInfo)
        {
            MatTexLocalName = InMatTexName;
            ProPertyName = InProPertyName;
            MaskTexLocalName = InMaskTexName;
            ColorModifyInfo = InColorModifyInfo;
            MaskAreaInfo = InMaskAreaInfo;
        }
    }

    public struct AreaIDColorInfo
    {
        public int ID;
        public Color color;
        public Color AreaMiddleColor;


        public AreaIDColorInfo(int InID,Color InColor,Color InAreaMiddleColor)
        {
            ID = InID;
            color = InColor;
            AreaMiddleColor = InAreaMiddleColor;
        }
    }

    public struct AreaMaskInfo
    {
        public int MaskAreaCount;
        public List<MaskInfo> MaskInfolist;


        /// <summary>
        /// The mask list is copied, so later changes to the caller's list don't reach this struct,
        /// and a null list throws. MaskAreaCount is stored as given and is not checked against the
        /// list's length.
        /// </summary>
        public AreaMaskInfo(int InMaskAreaCount,List<MaskInfo> InMaskIdlist)
        {
            MaskAreaCount = InMaskAreaCount;
            MaskInfolist = new List<MaskInfo>(InMaskIdlist); ;
        }

    }

    public struct PartColorMaskInfo
    {
        public string PartName;
        public List<int> maskIds;
        /// <summary>
        /// The given list is kept by reference, not copied, so later changes to it show here;
        /// SkeletonModifyInfo does the same with its bone list.
        /// </summary>
        public PartColorMaskInfo(string InPartName,List<int> InMaskIds)
        {
            PartName = InPartName;
            maskIds = InMaskIds;
        }
    }

    public struct SkeletonModifyInfo
    {
        public ResId resName;
        public List<BoneInfo> BoneModifyInfo;

        public SkeletonModifyInfo(ResId InResName,List<BoneInfo> InModifyInfo)
        {
            resName = InResName;
            BoneModifyInfo = InModifyInfo;
        }
    }

    public class ComposeChannel
    {
        public struct ChannelModifyInfo
        {
            public int ChannelIndex;
            public int ModelSkinType;
        };
        /// <summary>
        /// Maps a name to the channel index and skin type used for it.
        /// </summary>
        public Dictionary<string, ChannelModifyInfo> mapIndex = new Dictionary<string, ChannelModifyInfo>();
        public delegate GameObject GetTargetObject(int skinType);
        public GetTargetObject delGetTargetObject;

        /// <summary>
        /// Returns the stored info for key, or an all-zero info when the key is absent. TryGetValue
        /// resets the out value on a miss, so the zero ChannelIndex set above is what comes back
        /// either way. A null key throws.
        /// </summary>
        public ChannelModifyInfo GetChannelModifyInfo(string key)
        {
            ChannelModifyInfo retInfo = new ChannelModifyInfo();
            retInfo.ChannelIndex = 0;
            if (mapIndex.TryGetValue(key, out retInfo))
            {
                return retInfo;
            }

            return retInfo;
        }


        /// <summary>
        /// Adds the deltas as one blend-shape frame named blendshapeName at the given weight and
        /// returns the mesh's last blend-shape index. For example, a mesh with 3 shapes gains a
        /// fourth and 3 is returned. Returns -1 without touching the mesh when the vertex deltas
        /// are empty or their count differs from the mesh's vertex count.
        /// </summary>
        int ComposeChannelToTarget(Mesh TargetMesh, string blendshapeName, float weight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (deltaVertices == null || deltaVertices.Length == 0)
            {
                UnityEngine.Debug.Log("the morph is null!!!:");
                return -1;
            }
            if (deltaVertices.Length != TargetMesh.vertexCount)
            {
                UnityEngine.Debug.Log("添加Morph失败,Morph顶点数目不一致：" + blendshapeName + "和" + TargetMesh.name);
                return -1;
            }
            // Any index of 0 or above counts as existing here. When an existing shape is kept, the
            // return value is still the last index, not that shape's index.
            if (TargetMesh.GetBlendShapeIndex(blendshapeName) >= 0)
            {
                UnityEngine.Debug.Log("current blendshape is exist:" + blendshapeName);
            }
            else
            {
                TargetMesh.AddBlendShapeFrame(blendshapeName, weight, deltaVertices, deltaNormals, deltaTangents);
            }
            return TargetMesh.blendShapeCount - 1;
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
