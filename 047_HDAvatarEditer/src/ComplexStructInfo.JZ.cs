// The second half (J to Z) of the alphabetical type file ComplexStructInfo.cs, which stops at InitResultInfo: written from the callers.
using System;
using UnityEngine;
using System.Collections.Generic;

namespace HDAvatarEditer{

    /// <summary>
    /// Values run from 0 to 12 in declared order, so any value stored as an int shifts if a member
    /// is inserted before the end.
    /// </summary>
    public enum LoadResType { BodyPart, Subpart, Slot, Skeleton, SkinColor, Mat, Tex, TexMask, Morph, Decalxml, DmapBoneXml, ShoesBone, CustomShoe }
    public delegate void LoadResFinished();
    public delegate void LoadResourcelistFinished(RequestCharacterInfo info);
    /// <summary>
    /// max is the last member and equals 18, the number of real kinds before it, so new kinds go
    /// ahead of it to keep that count.
    /// </summary>
    public enum MODIFIER_TYPE { BodyPart, Hair, HairDressed, Beard, Eyebrow, Decal, Skeleton, SkinColor, Dmap, Morph, Age, AdjustBone, Material, Plugin, RoleConfig, ShoesInfo, ShoesMeshDelta, ShoesSkeleton, max }
    /// <summary>
    /// Only None (0) and Max (1) exist; RenderDecalInfo.modifiertype takes this type.
    /// </summary>
    public enum MODIFYDECALTYPE { None, Max }
    /// <summary>
    /// A bone modification's kind as saved in modifyType: 0 position, 1 rotation, 2 scale.
    /// </summary>
    public enum MODIFYBONETYPE { Position, Rotation, Scale }
    public enum NDREnv { TestEnv, FormalEnv, NDRSDK }
    public delegate void OnCreateAvatarRoleFinised(bool isSuccess, CharacterBase role);
    /// <summary>
    /// Unlike OnCreateAvatarRoleFinised, this also hands back a list of error strings.
    /// </summary>
    public delegate void OnCreateCharacterFinished(bool isSuccess, CharacterBase role, List<string> errors);
    public delegate void OnLoadCharacterResFinished(RequestCharacterInfo info);
    public delegate void OnPlayOnCountFinished();
    public delegate void OnPlayOnTimeFinished();
    public delegate void OnTaskFinish(MergeTask task);
    /// <summary>
    /// The numbers differ from ROLETYPE: Man is 2 here but 0 there, so converting between the two
    /// by casting does not keep the name.
    /// </summary>
    public enum PHYSIQUE_TYPE { None, Origin, Man, Woman, Child, Max }
    public enum ROLELEVEL { High }
    /// <summary>
    /// Max is 3, the count of Man, Woman and Child.
    /// </summary>
    public enum ROLETYPE { Man, Woman, Child, Max }
    public enum RRESFROM { Local, Network }
    /// <summary>
    /// Resource file types, named as ResId takes them (ToString).
    /// </summary>
    public enum RESTYPE { XmlFile, assetbundle, ByteFile, json, txt, sqlite }
    public delegate void ReLoadAssetCallBack(object[] objs);
    /// <summary>
    /// A class, unlike the structs around it, so every LoadResourcelistFinished or
    /// OnLoadCharacterResFinished receiver gets the same object and sees the others' changes.
    /// </summary>
    public class RequestCharacterInfo
    {
        public string guid;
        public string guidSymbol;
        public string Savepath;
        public string strFolder;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public List<GarreLor.DownloadData> downLoadList;
    }
    public delegate void RequestGuidListForLoad(List<RequestCharacterInfo> infos);
    /// <summary>
    /// Value type: assigning it copies the fields, but Tags is a reference, so copies share one tag
    /// list.
    /// </summary>
    public struct ResInfo
    {
        public string Resguid;
        public string ResName;
        public string Category;
        public string ResType;
        public RRESFROM ResFrom;
        public List<string> Tags;
        public string resTitle;
        public string resStyle;
        public string resStatus;
        public string resSubject;
        public string resQuality;
        public string resAuthor;
        public string isSolid;
        public int CreateTime;
    }
    public enum ResStatusMode { WAITONLINE, ONLINE }
    public struct ResToLoaderInfo
    {
        public ResId resid;
        public string LoaderName;
    }
    public enum ResourePipline { Local, Network, MixNetAndLocal, MLFramework, UMA }
    /// <summary>
    /// The resource file suffixes.
    /// </summary>
    public static class ResStrAection
    {
        /// <summary>
        /// Each suffix includes its leading dot, so it is appended to a bare name without adding
        /// one.
        /// </summary>
        public const string ASSETBUNDLE = ".assetbundle";
        public const string RES_SUFFIX_BYTES = ".bytes";
        public const string RES_SUFFIX_JPG = ".jpg";
        public const string RES_SUFFIX_PNG = ".png";
        public const string RES_SUFFIX_XML = ".xml";
        public const string RES_SUFFIX_SQLITE = ".sqlite";
        public const string RES_SUFFIX_META = ".meta";
        public const string RES_SUFFIX_MANIFEST = ".manifest";
        public const string RES_SUFFIX_TAG = ".tag";
    }
    public struct ResDownloadInfo
    {
        public ResId resGuid;
        public string downloadPath;
        public bool isDownLoad;
    }
    public struct MatRelativeTex
    {
        public string Matname;
        /// <summary>
        /// A list of pairs rather than a dictionary, so one property may appear more than once and
        /// lookups scan it in order.
        /// </summary>
        public List<KeyValuePair<string, string>> PropertiesToTex;
    }
    /// <summary>
    /// ChangeAreaPaint finds the entry whose id matches the chosen region and puts its color beside
    /// the new paint color in an AreaIDColorInfo. Ids restart in each mask: with masks of 3 and 2
    /// entries, GetColorIDInfos reports the second mask's ids 0 and 1 as 3 and 4.
    /// </summary>
    public struct MaskInfo
    {
        public int id;
        /// <summary>
        /// Being a struct, an element read from a list is a copy; changing its color does not
        /// change the list until the copy is written back.
        /// </summary>
        public Color color;
    }
    public struct ModelAgeInfo
    {
        public int AgeId;
        public int minAge;
        public int maxAge;
        public List<ModelAgeMorphInfo> AgeMorphInfo;
        public List<KeyValuePair<string, float>> blendWeights;
        public List<CommonMatTableInfo> matInfolist;
    }
    public struct ModelAgeTableInfo
    {
        public ROLETYPE RoleType;
        public List<BodySkinModelAgeTableInfo> info;
        public List<CommonMatTableInfo> Matinfo;
    }
    public struct MorphBSInfo
    {
        public string name;
        public string morphName;
        public string blendShapeName;
        public string MorphPath;
        public float weight;
        /// <summary>
        /// These arrays are references, so a copy of the struct shares them with the original.
        /// </summary>
        public Vector3[] deltVerts;
        public Vector3[] deltNormals;
        public Vector3[] deltTangents;
    }
    public struct MorphInfo
    {
        public string MorphPartCate;
        public int skinType;
        public List<MorphBSInfo> BSinfo;
    }
    public struct Netinfo
    {
        public string strUserName;
        public string CategoryName;
        public string rootParCateCode;
        public string NetResReflectInfoGuid;
    }
    /// <summary>
    /// A shoe's lift file: the blend shape that lifts the shoe mesh, its step count, and the bone
    /// changes at full lift.
    /// </summary>
    public struct LiftShoeBoneInfo
    {
        public string BSName;
        public int BSCount;
        /// <summary>
        /// Null in a default value, like every list field of these structs until one is assigned.
        /// </summary>
        public List<ChangeBoneInfo> DeltaBoneInfos;
    }
    /// <summary>
    /// Declares no fields, so every value equals its default.
    /// </summary>
    public struct LoadModuleInitTime { }
    public struct ReletiveModifierInfo
    {
        public string ReletivePartName;
        /// <summary>
        /// BoneWeight is a Unity struct, so the list holds copies and not references.
        /// </summary>
        public List<BoneWeight> BWeights;
    }
    public struct RelativePartInfo
    {
        public string RealtivePartName;
        public string RealtivePartInfoFilePath;
    }
    public struct RenderDecalInfo
    {
        public string renderType;
        public MODIFYDECALTYPE modifiertype;
        public DecalRenderData decalData;
        public GameObject RenderTarget;
        public int RenderLayer;
        public int materialIndex;
        public string TexName;
        public float ResolutionRadio;
        /// <summary>
        /// Copying the struct copies only this reference, so all copies point to one RenderTexture,
        /// and releasing it through one affects every copy.
        /// </summary>
        public RenderTexture decalRenderTex;
        public Texture originBGTex;
    }
    public struct RoleFileInfo
    {
        public string xmlPath;
    }
    public struct RoleRandomInfo
    {
        public Dictionary<string, ResInfo> roleinfo;
    }
    /// <summary>
    /// Carries no data.
    /// </summary>
    public struct SerilaizeTransform { }
    public struct ShaderPropertyInfo
    {
        public string Channel;
        public string PropertyName;
        public string MatType;
    }
    public struct ShaderInfo
    {
        public string ShaderName;
        /// <summary>
        /// An array, so its length is fixed once created, and it is null in a default value.
        /// </summary>
        public ShaderPropertyInfo[] Propertys;
    }
    public struct SkinTemplateInfo
    {
        public string BodypartCate;
        public Texture2D SkinTemplate;
    }
    public struct SkinTexStruct
    {
        public string PartName;
        public string propertyname;
        public Texture2D tex;
    }
    public struct SlotShaderInfo { }
    public struct SubPartInfos
    {
        public string SubPartCategory;
        public string SubPartName;
    }
    public struct SubpartBSInfo
    {
        public string ByteName;
        public Vector3[] DeltaVertices;
        public Vector3[] DeltaNormals;
        public Vector3[] DeltaTagents;
    }
    /// <summary>
    /// Declares no members; its default value 0 has no name.
    /// </summary>
    public enum TYPE_ROLE { }
    /// <summary>
    /// TagsAnd is 0, so a default value means TagsAnd.
    /// </summary>
    public enum TagsRelationship { TagsAnd, TagsOr }
    public struct TagInfo
    {
        /// <summary>
        /// A list of lists, so both the outer list and each inner list can be null or empty
        /// independently.
        /// </summary>
        public List<List<string>> Tags;
        public Dictionary<string, List<string>> tagswithDim;
    }
    public struct TexInfo
    {
        public string LocalName;
        public int lodlevel;
        public Texture2D tex;
    }
    public struct TexInfoInAge
    {
        public string MainTex;
        public string BumpTex;
        public string SpecTex;
        public string GlossinessTex;
        public string DepthTex;
        public float Weightfactor;
    }
    /// <summary>
    /// A default value has both flags false, lod 0, and null errorMsg and loadObject.
    /// </summary>
    public struct TexLoaderData
    {
        public ResId guid;
        public int lod;
        public bool bLoadFinish;
        public bool bError;
        public string errorMsg;
        public Texture2D loadObject;
    }
    public delegate void ThreadCallFunc();
    public struct ThreadInfo_Morph
    {
        public string loadPath;
    }
    public struct TurnAroundInfo
    {
        public float angle;
        public AnimationClip animationClip;
    }
    public struct UV2 { }
    public delegate void UpdateBuilRoleProcess(float process);
    public enum UpdateDBMode { LocalPriority, NetPriority, MixNetAndLocal }
    public delegate void UpdateLocalDataBaseFinished();
    public delegate void UpdateXmlsFinish(bool isAllSuccess, Dictionary<string, List<string>> backfileDic);
    public struct VirtualVertexInfo_Bone
    {
        public BoneWeightInfo VirtualBoneWeights;
    }
    /// <summary>
    /// Every field, the offset ranges and alpha bounds included, is kept as a string, so these need
    /// parsing before any arithmetic; a default value holds nulls.
    /// </summary>
    public struct XMLDecalInfo
    {
        public string decalName;
        public string bodypartName;
        public string style;
        public string orginPos;
        public string minposOffset;
        public string maxposOffset;
        public string minrotationOffset;
        public string maxrotationOffset;
        public string minscaleOffset;
        public string maxscaleOffset;
        public string alphaMinValue;
        public string alphaMaxValue;
    }
    /// <summary>
    /// Carries no data.
    /// </summary>
    public struct structNode { }
}
