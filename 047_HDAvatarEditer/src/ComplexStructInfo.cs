using System;
using UnityEngine;
using System.Collections.Generic;

namespace HDAvatarEditer{
	
	/// <summary>
	/// Axis-aligned bounding box given by its maximum and minimum corners.
	/// </summary>
	public struct AABBINFO{
		public Vector3 maxPos;
		public Vector3 minPos;
	}
	
    /// <summary>
    /// 动画类型枚举，用于定义角色可用的不同动画类型。
    /// </summary>
    public enum ANIMTYPE
    {
        /// <summary>
        /// 动画：自定义角色表情变化动画。
        /// </summary>
        CustomChangeAnim,
        /// <summary>
        /// 动画：附加的角色表情替换动画。
        /// </summary>
        AdditiveMorphAnim
    }
    //个性化捏脸骨骼属性
    public struct AddBoneInfo
    {
        /// <summary>
        /// Name of the bone that bonedata applies to.
        /// </summary>
        public string bonename;
        public BoneTransform bonedata;
    }
    /// <summary>
    /// 附加的碰撞器信息结构体。
    /// </summary>
    public struct AdditiveCollider
    {
        /// <summary>
        /// 碰撞器的索引。
        /// </summary>
        public int index;
        /// <summary>
        /// 碰撞器的半径。
        /// </summary>
        public float radius;
        /// <summary>
        /// 碰撞器的高度。
        /// </summary>
        public float height;
    }

    /// <summary>
    /// A blend shape name paired with the weight to apply to it.
    /// </summary>
    public struct AgeBlendWeightInfo
    {
        public string BSName;
        public float Value;
    }
    /// <summary>
    /// Age-specific data: per-part materials and textures, plus the face blend weights used for
    /// that age.
    /// </summary>
    public struct AgeData
    {
        public int AgeID;
        public AgePartData[] AgeParts;

        //change face base on age
        public AgeBlendWeightInfo[] blendWeights;
    }
    /// <summary>
    /// Per-part age data. bodypart holds a category name, and morphName names a face region.
    /// </summary>
    public struct AgePartData
    {
        public string morphName;//eye nose mouth
        public string bodypart;//CategoyName
        public string name;
        public string materialName;
        public AgeTextureGroup[] textureGroups;
    }
    /// <summary>
    /// A texture name paired with the texture loaded for it.
    /// </summary>
    public struct AgeTextureGroup
    {
        public string texName;
        public Texture2D modTex;
    }
    /// <summary>
    /// Kinds of apply operation. SkinCompensation is the one the skin-compensation loader serves.
    /// </summary>
    public enum ApplyType
    {
        /// <summary>
        /// Dela 顶点应用类型。
        /// </summary>
        DelaVertex,

        /// <summary>
        /// Slot 类型的应用。
        /// </summary>
        Slot,

        /// <summary>
        /// Beard 类型的应用。
        /// </summary>
        Beard,

        /// <summary>
        /// Hair 类型的应用。
        /// </summary>
        Hair,

        /// <summary>
        /// 表示 Hair 类型已做处理的应用。
        /// </summary>
        HairDressed,
        /// <summary>
        /// 表示角色装饰类型。
        /// </summary>
        Decal,

        /// <summary>
        /// 表示骨架类型。
        /// </summary>
        Skeleton,

        /// <summary>
        /// 表示肤色类型。
        /// </summary>
        SkinColor,

        /// <summary>
        /// 表示身体部位类型。
        /// </summary>
        BodyPart,

        /// <summary>
        /// 眉毛类型
        /// </summary>
        Eyebrow,

        /// <summary>
        /// 表示皮肤补偿类型。
        /// </summary>
        SkinCompensation,
        /// <summary>
        /// Material apply type.
        /// </summary>
        Material,
    }
    [Serializable]
    public enum Axis
    {
        X,
        Y,
        Z
    }
	/// <summary>
	/// Shoe1 and Shoe2 are set explicitly to 0 through 8. The later members continue implicitly
	/// from 9, and Max equals 20, the count of the members before it.
	/// </summary>
	public enum BODY_SKIN_MODEL{
		Head = 0,
		Eye = 1,
		BodyUp = 2,
		BodyDown = 3,
		Foot = 4,
		Hair = 5,
		FullBody = 6,
		Shoe1 = 7,
		Shoe2 = 8,
        cloth,
        ClothUp,
        ClothDown,
        BodyUp_Plugin,
        Muscle,
        Ossature,
        HeadSkin,
        Eyelash,
        EyeMask,
        ClothWithShoes,
        Brow,
		Max
	}
	/// <summary>
	/// Per-vertex delta arrays for one named blend shape.
	/// </summary>
	public struct BSInfo
	{
		public string name;
		public Vector3[] deltaVertices;
		public Vector3[] deltaNormals;
		public Vector3[] deltaTagents;

	}
    /// <summary>
    /// A blend shape's per-vertex deltas plus the weight to apply.
    /// </summary>
    public struct BlendShapeData{
        public string Name;
        public Vector3[] DeltaVertices;
        public Vector3[] DeltaNormals;
        public Vector3[] DeltaTangents;
        public float Weight;
    }
    /// <summary>
    /// Textures for the original and old-age looks of one body part and material, with its dmap id.
    /// </summary>
    public struct BodySkinModelAgeTableInfo
    {
        public string BodyPart;
        public string MatName;
        public string DmapId;
        public TexInfoInAge OrginTexes;
        public TexInfoInAge OldTexes;
    }
	//项目中所有公共资源文件, 用于其他未知类型资源文件标签,供以后做扩展用
	public enum COMMON_RES_TYPE{
		None,             //空值
		SkinMat,          //皮肤类材质
        MorphAnim,        //用于存储表情动画文件
        /// <summary>
        /// Max equals the count of the preceding members, 3.
        /// </summary>
        Max
	}
	/// <summary>
	/// Explicit values 0 through 5 keep each member's integer fixed if members are reordered.
	/// </summary>
	public enum CONFIGTYPE{
		RoleStyleConfig = 0,
		BoneMappingConfig = 1,
		DMapConfigListPath =2,
		ShaderConfig =3,
		SqliteData = 4,
		FocusConfig = 5,
	}
	/// <summary>
	/// A material prefab with its guid and the owner it belongs to.
	/// </summary>
	public struct CommonMat{
		public string matbelong;
		public string MatGuid;
		public Material MatPrefab;
	}
	public struct CommonMatTableInfo{
        public ROLETYPE RoleType;
		public string MatGuid;
		public string MatBelong;
	}
	public struct CommonRes{
		public string ResType;
		public List<System.Object> ResList;
	}
	/// <summary>
	/// Timing for a named task: begin and end time, the load time and a size.
	/// </summary>
	public struct CommonTime{
		public string taskname;
		public float loadTime;
		public float beginTime;
		public float endTime;
		public long size;
	}
    /// <summary>
    /// One morph channel: its value and weight plus the vertex, normal and tangent deltas.
    /// </summary>
    public struct ComposeChannelInfo
    {
        public string morphName;//eye nose mouth
        public string name;//CategoyName 1 + "/" + name
        public int skinType;
        public float value;
        public string MorphPartCate;
        public string blendshapeName;
        public float weight;
        public Vector3[] deltVerts;
        public Vector3[] deltNormals;
        public Vector3[] deltTangents;
    }

    /// <summary>
    /// Position, rotation and scale copied from a transform.
    /// </summary>
    public struct CopyTransform
	{
		public Vector3 position;
		public Quaternion Rotation;
		public Vector3 Scale;
	}
	/// <summary>
	/// Receives a map from file to guid when config file creation finishes.
	/// </summary>
	public delegate void CreateConfigFileFinish(Dictionary<string, string>fileAndGuid);
    /// <summary>
    /// isAllSuccess is true only when every XML succeeded. backInfos carries the per-key messages.
    /// </summary>
    public delegate void CreateXmlsFinish(bool isAllSuccess, Dictionary<string, List<string>> backInfos);

	/// <summary>
	/// Bone quality levels, highest first.
	/// </summary>
	public enum DBONEQUELITY{
		HIGH,
		MEDIUM,
		LOW
	}
    /// <summary>
	/// DMap 信息结构体，用于存储特定 DMap 的相关数据。
	/// </summary>
    public struct DMapInfo{
		public int DMapId;
		public string name;
		public List<DMapTexInfo> listTexs;
	}
	/// <summary>
	/// DMap 纹理信息结构体，包含 DMap 纹理的具体参数。
	/// </summary>
	public struct DMapTexInfo{
		public string path;
		public int texSize;
        public string index;//材质索引（可应用）
        public int normalIndex;//法线图索引（场景光影）
        public bool fattyDmap;
        //set by user 
        //<hair, <dmap, dmapdata>>
        public Dictionary<string, Vector3[]> roleDressedDmapData;
		//<hair, <dmap, dmapdata>>
        public Dictionary<string, Vector3[]> nudeRoleDmapData;
        // hair -- normal
        public Dictionary<string, Vector3[]> dressedNormals;
        /// <summary>
        /// Normals keyed by part, for the nude role.
        /// </summary>
        public Dictionary<string, Vector3[]> nudeNormals;
        public string DmapName;
    }
	/// <summary>
	/// One dmap's blend weight, colour data and mask.
	/// </summary>
	public struct DMapTexResInfo{
		public string DMapId;
		public float weight;
		public Color[] tex;
		public Texture2D mask;
		public bool isfatty;
	}

    public struct DTinfo
    {
        public string resguid;
        public int dtTime;//吸顶延时
    }

    /// <summary>
    /// Decal parameters. Most values have matching Min and Max fields that bound them.
    /// </summary>
    public struct DecalInfo
    {
        public string BodyPart;
        public int iMatIndex;
        public int iLayer;
        public float fPicHeight;
        public float fPicWidth;
        public float fPicResolutionRatio;
        public float AlphaValue;
        public float fTwinkleValue;
        public float fTwinkleMinValue;
        public float fTwinkleMaxValue;
        public float AlphaMinValue;
        public float AlphaMaxValue;
        public UnityEngine.Color color;
        public Vector2 positionValue;
        public Vector2 rotationValue;
        public Vector2 point;
        public Vector2 scaleValue;
        public Vector2 positionMinValue;
        public Vector2 positionMaxValue;
        public Vector2 rotationMinValue;
        public Vector2 rotationMaxValue;
        public Vector2 scaleMinValue;
        public Vector2 scaleMaxValue;
        public string strTwinklename;
        public string strAppliqueName;
        public string strImageSource;
        public string stroldImage;
        public string strFileSource;
        public string sourceTexPath;
        public string highLightTexPath;
        public string oldTexPath;
        public string decalName;
        public string normalName;
        public string specName;
        public string oldName;
        public List<UnityEngine.Color> picColor;
    }

    /// <summary>
    /// Per-part decal offset limits with alpha bounds and the original position.
    /// </summary>
    public struct DecalOffsetInfo
    {
        public string Bodypart;
        public string style;
        public Vector2 MaxPosOffset;
        public Vector2 MaxRotationOffset;
        public Vector2 MaxScaleOffset;
        public Vector2 MinPosOffset;
        public Vector2 MinRotationOffset;
        public Vector2 MinScaleOffset;
        public float AlphaMaxValue;
        public float AlphaMinValue;
        public Vector2 OrginPos;
    }


    public delegate void Del_LoadAllConfigsFineshed(string errorMsg);
    public delegate void Del_loadRoleConfigFinish(List<ResInfo> infos);
    /// <summary>
    /// Vertex, normal and tangent deltas with one value.
    /// </summary>
    public struct DeltaVecInfo
    {
        public Vector3[] DletaVecs;
        public Vector3[] NormalVecs;
        public Vector3[] TanVecls;
        public float Value;
    }

    public struct DistanceAmongNormal
    {
        public float distance0;
        public float distance1;
        public float distance2;
        public float distance3;
    }

    /// <summary>
    /// Raw bytes of a dmap file with its file name.
    /// </summary>
    public struct DmapByteInfo
    {
        public string DmapFileName;
        public byte[] Bytes;
    }
    public struct DmapNormalInfo{
        public string dmapname;
        public string index;
        public string normalIndex;
        public string normal;
    }
	public struct DmapTableInfo{
        public ROLETYPE RoleType;
		public string BoneFileGuid;
		public string DmapId;
		public List<DmapTexTableInfo> TexesInfo;
	}
	public struct DmapTexTableInfo{
        /// <summary>
        /// Stored as an int in the table rather than as a bool.
        /// </summary>
        public int isfatty;
        public int NormalIndex;//对应XML中写的normalIndex
        public int DmapIndexInFile;
        public int Isphysique;
        public string dmapName;
    }
    /// <summary>
    /// Vertex, normal and tangent data for one body part.
    /// </summary>
    public struct DmapVerticesInfo{
        public string BodypartCate;
        public string BodyName;
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector3[] tangents;
    }
	public struct DmapWeight{
		public string DmapId;
		public float Weight;
		public Texture2D DmapTex;
	}
	public delegate void DownLoadFinished(string error);
    public delegate void DownLoadFinishedMultiStyles(string style, string error);
	/// <summary>
	/// Result of one download: cached path, error text, style, platform and lod.
	/// </summary>
	public struct DownLoadResultData{
		public string Netguid;
		public string Version;
		public string CachePath;
		public string error;
		public string Style;
		public string Platform;
		public string ResName;
        public int lod;
        /// <summary>
        /// The role part the resource was loaded for, when a role's load asked for it.
        /// </summary>
        public LoadPartData LoadPartData;
	}

    /// <summary>
    /// isSuccess reports the outcome. role is the created character.
    /// </summary>
    public delegate void FactoryCreateCharacterFinished(bool isSuccess, CharacterBase role);
    /// <summary>
    ///  文件的类型的枚举
    ///  自定义类型
    ///  使用时注意以下的class序列化到本地文件里需要保持命名空间的*/
    /// </summary>
    public enum FileType
    {
        file,
        PreviewFiles
    }

    /// <summary>
    /// 全身骨骼分类的枚举类型。
    /// 用于将全身骨骼按身体部位进行分类，方便后续的处理和调整。
    /// </summary>
    [Serializable]
    public enum FullBodyBipedChain
    {
        //左臂骨骼分类
        LeftArm = 0,
        //右臂骨骼分类
        RightArm = 1,
        //左腿骨骼分类
        LeftLeg = 2,
        //右腿骨骼分类
        RightLeg = 3
    }

    /// <summary>
    /// 全身骨骼效果器的枚举类型。
    /// 用于定义全身骨骼系统中不同部位的效果控制点。
    /// </summary>
    [Serializable]
    public enum FullBodyBipedEffector
    {
        //躯干效果器
        Body = 0,
        //左肩效果器
        LeftShoulder = 1,
        //右肩效果器
        RightShoulder = 2,
        //左大腿效果器
        LeftThigh = 3,
        //右大腿效果器
        RightThigh = 4,
        //左手效果器
        LeftHand = 5,
        //右手效果器
        RightHand = 6,
        //左脚效果器
        LeftFoot = 7,
        //右脚效果器
        RightFoot = 8
    }
    public enum FuzzySearchType
    {
        ByTitle,
        ByTags
    }
    public delegate void GetResInfoListByCatesFinished(Dictionary<string, List<ResInfo>> infolist);
    public delegate void GetResInfoListFinished(Dictionary<string, ResInfo> infolist);
    /// <summary>
    /// 表示角色装置应用程序接口，定义了与角色应用相关的基本属性和方法。
    /// </summary>
    public interface IApply
	{
        /// <summary>
        /// 获取与该实例相关的角色基础对象。
        /// </summary>
        CharacterBase Owner { get; }

        /// <summary>
        /// 获取此实例所属的应用程序类型枚举值。
        /// </summary>
        ApplyType Type { get; }

        /// <summary>
        /// 方法用于执行指定的操作，并通过回调函数在操作完成后进行处理。
        /// </summary>
        /// <param name="callback">操作完成后的回调函数。</param>
        void Apply(System.Action callback);

        /// <summary>
        /// 用于移除操作应用的方法。
        /// </summary>
        void RemoveApply();
    }

    /// <summary>
    /// 反向运动学（IK）格式信息结构体定义。
    /// </summary>
    public struct IKInfo
    {
        /// <summary>
        /// 与反向运动学相关的目标对象列表。
        /// </summary>
        public List<KeyValuePair<float, Transform>> destObjs;

        /// <summary>
        /// 反向运动学的目标姿态。
        /// </summary>
        public AvatarIKGoal avatarIKGoal;

        /// <summary>
        /// 反向运动学的动画曲线。
        /// </summary>
        public AnimationCurve IKCurve;
    }

    /// <summary>
    /// Data that can be moved between itself and a character's data in both directions.
    /// </summary>
    public interface ILoadedData
	{
		/// <summary>
		/// 已加载数据的名称。
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// 已加载数据的类型。
		/// </summary>
		MODIFIER_TYPE Type { get; }

		/// <summary>
		/// 已加载数据的相关资源ID列表。
		/// </summary>
		List<ResId> RelativeResIdList { get; set; }

		/// <summary>
		/// 从角色数据加载内容到已加载数据对象。
		/// </summary>
		/// <param name="C">角色基类实例。</param>
		void LoadFromCharacterData(CharacterBase C);

		/// <summary>
		/// 将已加载数据对象的内容保存到角色数据中。
		/// </summary>
		/// <param name="C">角色基类实例。</param>
		void SaveToCharacterData(CharacterBase C);
	}

	/// <summary>
	/// 定义角色加载器的能力代理
	/// </summary>
	public interface ILoaderProxy
	{
        /// <summary>
        /// 修改器或数据的类型。
        /// </summary>
        MODIFIER_TYPE Type { get; }

        /// <summary>
        /// 修改器或数据的名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 代理对象所属的角色基类实例。
        /// </summary>
        CharacterBase Owner { get; }

        /// <summary>
        /// 代理对象持有的字节码数据。
        /// </summary>
        byte[] ByteCode { get; }

        /// <summary>
        /// 加载代理对象的信息。
        /// </summary>
        void LoadInfo();

        /// <summary>
        /// 代理对象加载操作的结果。
        /// </summary>
        object LoadResult { get; }
	}


    /// <summary>
    /// 定义加载器工作的接口。
    /// </summary>
    public interface ILoaderWorkerInterface
	{
        /// <summary>
        /// 加载资源信息的方法。该方法负责从资源路径中读取并解析所需的资源信息。
        /// </summary>
        void LoadResinfo();
	}
	/// <summary>
	/// A modifier tied to one character, identified by its type and name.
	/// </summary>
	public interface IModifier
	{
        /// <summary>
        /// 修改器或数据的类型。
        /// </summary>
        MODIFIER_TYPE Type { get; }

        /// <summary>
        /// 修改器或数据的名称。
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 角色的基类实例。
        /// </summary>
        CharacterBase Role { get; }

	}

	/// <summary>
	/// Modifier 是头像编辑器数据的改变器的基本单元
	/// 组装技能/装备/信息面板/表情/属性修正
	/// </summary>
	public interface IModifierData
	{
        /// <summary>
        /// Modifier data that serializes to and from XML nodes and lists the resources it needs for
        /// a style.
        /// </summary>
        MODIFIER_TYPE Type { get; }

        string Name { get; }
        void Serialize(System.Xml.XmlNode parentnode);
        void Deserialize(System.Xml.XmlNode node);
        List<ResId> CollectResources(string styleName, CharacterInfo info);
        bool CheckExist(CharacterBase C);
        /// <summary>
        /// When this returns true, GetValue gives the one value the modifier holds.
        /// </summary>
        bool isSingleValue();
        float GetValue();
	}

    /// <summary>
    /// A node in a promise chain. NextNode links to the next step, and Start feeds in that step's
    /// input.
    /// </summary>
    public interface IPromise
	{
        /// <summary>
        /// 指向下一个 Promise 节点的引用。
        /// </summary>
        IPromise NextNode { get; set; }


        /// <summary>
        /// 指示是否发生修改的标志位。
        /// </summary>
        bool IsEventModify { get; set; }


        /// <summary>
        /// 指示修改是否已完成的标志位。
        /// </summary>
        bool IsEventFinished { get; set; }

        /// <summary>
        /// 启动并执行相关操作的方法。
        /// </summary>
        /// <param name="o">一个对象，通常用于传递操作所需的数据。</param>
        void Start(object o);
	}

    /// <summary>
    /// A modifier that applies changes live and can clean up and cache its state.
    /// </summary>
    public interface IRealtimeModifier
    {
        /// <summary>
        /// 获取拥有此实时修改器的修改器管理器的引用，用于访问和操作相关的修改器管理信息。
        /// </summary>
        RealtimeModifierManager OwnerManager { get; }

        /// <summary>
        /// 获取拥有该实时修改器的角色实例。可以借助此引用来获取关于角色的各种信息，并根据需要进行相关操作。
        /// </summary>
        CharacterBase Owner { get; }

        /// <summary>
        /// 应用修改操作的方法。
        /// </summary>
        void Apply();

        /// <summary>
        /// 清理操作的方法。
        /// </summary>
        void Clean();

        /// <summary>
        /// 此方法用于执行缓存操作，将数据保留以便后续快速访问与重用
        /// </summary>
        void Cache();
    }

    /// <summary>
    /// 资源缓存接口，定义了用于缓存资源信息的功能。
    /// </summary>
    public interface IResCache
    {
        /// <summary>
        /// 资源唯一标识。
        /// 该属性用于获取或设置资源的唯一标识，以便在缓存系统中准确地定位和管理资源。
        /// </summary>
        ResId Resid { get; set; }

        /// <summary>
        /// 获取资源加载器信息。
        /// 此方法用于返回一个 ResToLoaderInfo 对象，该对象包含了用于加载资源所需的各种信息，如资源路径、加载方式等。
        /// </summary>
        /// <returns>返回一个 ResToLoaderInfo 类型的对象，包含资源加载的相关信息。</returns>
        ResToLoaderInfo GetLoaderInfo();
    }

    /// <summary>
    /// 资源缓存信息接口，定义了获取缓存组资源信息的方法。
    /// </summary>
    public interface IResCacheInfo
    {
        /// <summary>
        /// 获取缓存组中的资源信息列表。
        /// </summary>
        /// <returns>返回一个包含缓存组资源信息的列表。</returns>
        List<ResToLoaderInfo> GetCacheGroupResInfo();
    }

    /// <summary>
    /// 资源ID信息接口，定义了获取相关资源ID列表的方法。
    /// </summary>
    public interface IResIdInfo
    {
        /// <summary>
        /// 获取相关的资源ID列表。
        /// </summary>
        /// <returns>返回一个包含相关资源ID的列表。</returns>
        List<ResId> GetRelativeIds();
    }

    /// <summary>
    /// 资源提供者接口，定义了用于资源管理的接口方法。
    /// </summary>
    public interface IResourcesProvider
    {
        /// <summary>
        /// Name of the category node used by the provider.
        /// </summary>
        string CategoryNodeName { get; set; }
        /// <summary>
        /// 完整资源库的名称。
        /// </summary>
        string roleCompleteLib { get; set; }

        /// <summary>
        /// 根据资源 GUID 加载资源，并通过回调函数处理加载结果。
        /// </summary>
        /// <param name="fileguid">资源的唯一标识。</param>
        /// <param name="callback">加载完成后的回调函数。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lod">资源的细节层次。</param>
        void LoadResByGuid(ResId fileguid, System.Action<DownLoadResultData> callback, string style, int lod);

        /// <summary>
        /// 根据资源 GUID 列表加载资源，并通过回调函数处理加载结果。
        /// </summary>
        /// <param name="guids">资源的唯一标识列表。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lod">资源的细节层次。</param>
        /// <param name="callback">加载完成后的回调函数。</param>
        void LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback);

        /// <summary>
        /// 根据资源 GUID 列表加载资源（已过时）。
        /// </summary>
        /// <param name="guids">资源的唯一标识列表。</param>
        /// <param name="callback">加载完成后的回调函数。</param>
        /// <param name="style">资源的样式。</param>
        [System.Obsolete("已过时，请使用新接口：LoadResByGuidlist(List<ResId> guids, string style, int lod, LoadResourcelistFinished callback)")]
        void LoadResByGuidlist(List<ResId> guids, LoadResourcelistFinished callback, string style = "Realism");

        /// <summary>
        /// 加载角色资源。
        /// </summary>
        /// <param name="fileGuid">资源的唯一标识。</param>
        /// <param name="callback">加载完成后的回调函数，包含成功和错误信息。</param>
        /// <param name="style">资源的样式。</param>
        void LoadCharacterRes(ResId fileGuid, System.Action<string, string> callback, string style = "Realism");

        /// <summary>
        /// 根据资源 GUID 加载预览资源（新接口）。
        /// </summary>
        /// <param name="fileguid">资源的唯一标识。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lod">资源的细节层次。</param>
        /// <param name="callback">加载完成后的回调函数。</param>
        void LoadPreviewByGuid(ResId fileguid, string style, int lod, System.Action<string> callback);

        /// <summary>
        /// 根据资源 GUID 加载预览资源（已过时）。
        /// </summary>
        /// <param name="fileguid">资源的唯一标识。</param>
        /// <param name="callback">加载完成后的回调函数。</param>
        /// <param name="style">资源的样式。</param>
        [System.Obsolete("已过时，请使用新接口：LoadPreviewByGuid(ResId fileguid, string style, int lod, Action<string> callback)")]
        void LoadPreviewByGuid(ResId fileguid, System.Action<string> callback, string style = "Realism");

        /// <summary>
        /// 根据类别列表和样式获取资源信息列表。
        /// </summary>
        /// <param name="CategoryIDs">资源所属的类别 ID 列表。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="keywords">用于搜索的关键词，默认为空字符串。</param>
        /// <returns>返回一个按类别分组的资源信息列表。</returns>
        Dictionary<string, List<ResInfo>> GetResListByCates(List<string> CategoryIDs, string style, string keywords = "");


        /// <summary>
        /// 根据指定的样式和类别获取资源名称列表。
        /// </summary>
        /// <param name="styleName">资源所属样式的名称。</param>
        /// <param name="cate">资源所属的类别。</param>
        /// <returns>返回一个包含资源名称的列表。</returns>
        List<string> GetResNameByCate(string styleName, string cate);

        /// <summary>
        /// 根据标签、关系和样式获取资源信息。
        /// </summary>
        /// <param name="categoryTags">类别标签集合，包含主类别和对应的子类别标签列表。</param>
        /// <param name="ship">标签之间的关系。</param>
        /// <param name="style">资源的样式，默认为 "Realism"。</param>
        /// <returns>返回一个按类别分组的资源信息字典。</returns>
        Dictionary<string, List<ResInfo>> GetResInfoByTags(Dictionary<string, List<string>> categoryTags, TagsRelationship ship, string style = "Realism");

        /// <summary>
        /// 获取指定样式下本地数据库中的所有资源信息。
        /// </summary>
        /// <param name="styleName">目标样式的名称。</param>
        /// <returns>包含本地资源信息的列表。</returns>
        List<ResInfo> GetAllResInfoOnDB(string styleName);

        /// <summary>
        /// 根据资源状态、标签和关系获取指定样式的资源信息。
        /// </summary>
        /// <param name="categoryTags">类别标签集合，包含主类别和对应子类别标签。</param>
        /// <param name="resStatus">资源状态，用于筛选资源。</param>
        /// <param name="ship">标签之间的关系，用于组合筛选条件。</param>
        /// <param name="style">资源样式，默认为 "Realism"。</param>
        /// <returns>符合条件的资源信息，以类别分组的字典。</returns>
        Dictionary<string, List<ResInfo>> GetResInfoByStatus(Dictionary<string, List<string>> categoryTags, ResStatusMode resStatus, TagsRelationship ship, string style = "Realism");

        /// <summary>
        /// 更新本地数据库的方法。
        /// </summary>
        /// <param name="styleName">需要更新数据库的样式名称。</param>
        /// <param name="mode">数据库更新的模式。</param>
        /// <param name="callback">数据库更新完成后的回调函数。</param>
        void UpdateLocalDataBase(string styleName, UpdateDBMode mode, UpdateLocalDataBaseFinished callback);

        /// <summary>
        /// 根据提供的样式名称和类别名称，获取该类别下的所有子类别列表。
        /// </summary>
        /// <param name="styleName">资源所属样式的名称。</param>
        /// <param name="cate">资源所属的类别名称。</param>
        /// <returns>返回一个字符串列表，包含指定类别下的所有子类别名称。</returns>
        List<string> GetChildCates(string styleName, string cate);

        /// <summary>
        /// 更新类别信息。
        /// </summary>
        void UpdateCategory();

        /// <summary>
        /// 根据提供的 GUID 列表和样式名称，获取对应的资源信息。
        /// </summary>
        /// <param name="guids">包含资源 ID 的列表，用于指定要查询的资源。</param>
        /// <param name="style">整体资源配置的名称，用于指定要查询的样式。</param>
        /// <returns>返回一个字典，其中键是资源 ID，值是对应的资源详细信息。</returns>
        Dictionary<ResId, ResInfo> GetResInfoByGuid(List<ResId> guids, string style);

        /// <summary>
        /// 获取资源加载进度的方法。
        /// 该方法根据指定的任务 GUID 查询对应资源的加载进度。
        /// </summary>
        /// <param name="taskGuid">资源加载任务的唯一标识。</param>
        /// <returns>返回资源的加载进度，取值范围在 0 到 1 之间。</returns>
        float loadProcess(string taskGuid);

        /// <summary>
        /// 根据指定的样式和资源名称获取资源信息。资源名称和样式名称的组合是唯一的，因此可以通过这两个参数准确地查找到对应的资源。
        /// </summary>
        /// <param name="Resname">资源的名称。</param>
        /// <param name="style">资源的样式。</param>
        /// <returns>如果找到对应的资源，返回该资源的详细信息；如果未找到，则返回 null。</returns>
        ResInfo? GetResInfoByResName(string Resname, string style);

        /// <summary>
        /// 根据指定的搜索条件进行模糊搜索。
        /// </summary>
        /// <param name="styleName">资源所属样式的名称。</param>
        /// <param name="Category">资源所属的类别。</param>
        /// <param name="TitleOrTag">用于模糊搜索的标题或标签关键词。</param>
        /// <param name="type">搜索类型，可按标题或标签进行搜索。</param>
        /// <returns>搜索结果，以类别为键，对应的资源列表为值的字典。</returns>
        Dictionary<string, List<ResInfo>> GetResInfoByFuzzySearch(string styleName, string Category, string TitleOrTag, FuzzySearchType type);

        /// <summary>
        /// 根据标题模糊查询获取资源信息。
        /// </summary>
        /// <param name="styleName">资源所属样式的名称。</param>
        /// <param name="res">表示ResInfo列表</param>
        /// <returns>匹配标题的资源信息列表。</returns>
        List<ResInfo> GetResinfoByTitle(string styleName, List<ResInfo> res);

        /// <summary>
        /// 根据指定的资源类型和角色类型获取对应的资源 CodeID。
        /// </summary>
        /// <param name="resType">需要获取 CodeID 的资源类型。</param>
        /// <param name="roleType">角色类型，用于不同角色对应的资源查询，默认为空字符串。</param>
        /// <returns>返回对应资源的 CodeID。</returns>
        string GetResCodeID(CONFIGTYPE resType,string roleType ="");

        /// <summary>
        /// 异步加载资源（新接口），根据指定的路径、样式、细节层次和回调函数进行资源加载。
        /// </summary>
        /// <param name="path">资源的唯一标识。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lodlevel">资源的细节层次级别。</param>
        /// <param name="CBforReload">资源重新加载时的回调函数。</param>
        void LoadAssetsAsyc(ResId path, string style, int lodlevel, ReLoadAssetCallBack CBforReload);


        /// <summary>
        /// 异步加载资源（已过时），根据指定的路径、细节层次和回调函数进行资源加载。
        /// </summary>
        /// <param name="path">资源的唯一标识。</param>
        /// <param name="CBforReload">资源重新加载时的回调函数。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lodlevel">资源的细节层次级别。</param>
        [System.Obsolete("已过时，请使用新的接口：LoadAssetsAsyc(ResId path, string style, int lodlevel, ReLoadAssetCallBack CBforReload)")]
        void LoadAssetsAsyc(ResId path, ReLoadAssetCallBack CBforReload, string style, GarreLor.LODValue lodlevel);



        /// <summary>
        /// 根据指定的资源 ID 列表异步加载资源。
        /// </summary>
        /// <param name="Assetid">资源的唯一标识。</param>
        /// <param name="assetNames">需要加载的资源名称列表。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lodlevel">资源的细节层次级别。</param>
        /// <param name="CBforReload">资源重新加载时的回调函数。</param>
        void LoadAssetsAsycByAssetNames(ResId Assetid, List<string> assetNames, string style, int lodlevel, ReLoadAssetCallBack CBforReload);

        /// <summary>
        /// 异步加载贴图（新接口），根据指定的路径、样式、细节层次和回调函数进行贴图加载。
        /// </summary>
        /// <param name="path">贴图的唯一标识。</param>
        /// <param name="style">贴图的样式。</param>
        /// <param name="lodlevel">贴图的细节层次级别。</param>
        /// <param name="CBforReload">贴图重新加载时的回调函数。</param>
        void LoadTexAsync(ResId path, string style, int lodlevel, System.Action<TexLoaderData?> CBforReload);

        /// <summary>
        /// 异步加载贴图（已过时），根据指定的路径、细节层次和回调函数进行贴图加载。
        /// </summary>
        /// <param name="path">贴图的唯一标识。</param>
        /// <param name="CBforReload">贴图重新加载时的回调函数。</param>
        /// <param name="style">贴图的样式。</param>
        /// <param name="lodlevel">贴图的细节层次级别。</param>
        [System.Obsolete("已过时，请使用新的接口：LoadTexAsync(ResId path, string style, int lodlevel = 0, Action<TexLoaderData?> CBforReload)")]
        void LoadTexAsync(ResId path, System.Action<TexLoaderData?> CBforReload, string style = "Realism", GarreLor.LODValue lodlevel = 0);

        /// <summary>
        /// 异步加载多级贴图（新接口），根据指定的路径、样式、细节层次和回调函数进行多级贴图加载。
        /// </summary>
        /// <param name="path">多级贴图的唯一标识。</param>
        /// <param name="style">多级贴图的样式。</param>
        /// <param name="lodlevel">多级贴图的细节层次级别。</param>
        /// <param name="CBforReload">多级贴图重新加载时的回调函数。</param>
        void LoadMultiTexAsync(ResId path, string style, int lodlevel, System.Action<TexLoaderData?> CBforReload);

        /// <summary>
        /// 异步加载多级贴图（已过时），根据指定的路径、细节层次和回调函数进行多级贴图加载。
        /// </summary>
        /// <param name="path">多级贴图的唯一标识。</param>
        /// <param name="CBforReload">多级贴图重新加载时的回调函数。</param>
        /// <param name="style">多级贴图的样式。</param>
        /// <param name="lodlevel">多级贴图的细节层次级别。</param>
        [System.Obsolete("已过时，请使用新的接口：LoadMultiTexAsync(ResId path, string style, int lodlevel, Action<TexLoaderData?> CBforReload)")]
        void LoadMultiTexAsync(ResId path, System.Action<TexLoaderData?> CBforReload, string style = "Realism", GarreLor.LODValue lodlevel = 0);

        /// <summary>
        /// 根据提供的样式名称和GUID数组，获取对应的资源名称。
        /// </summary>
        /// <param name="styleName">资源所属样式的名称。</param>
        /// <param name="guids">包含资源GUID的数组。</param>
        /// <returns>返回一个字典，其中键是资源GUID，值是对应的资源名称。</returns>
        Dictionary<string, string> GetResNameByguid(string styleName, string[] guids);

        /// <summary>
        /// 获取指定资源的本地路径（新接口）。
        /// </summary>
        /// <param name="Resid">资源的唯一标识。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lod">资源的细节层次。</param>
        /// <returns>返回资源在本地的存储路径。</returns>
        string GetResLocalPath(ResId Resid, string style,int lod);

        /// <summary>
        /// 获取指定资源的本地路径（已过时）。
        /// </summary>
        /// <param name="Resid">资源的唯一标识。</param>
        /// <param name="style">资源的样式。</param>
        /// <returns>返回资源在本地的存储路径。</returns>
        [System.Obsolete("已过时，请使用新接口：GetResLocalPath(ResId Resid, string style, int lod)")]
        string GetResLocalPath(ResId Resid, string style);

        /// <summary>
        /// 获取指定样式Res的本地路径（新接口）。
        /// </summary>
        /// <param name="Logoid">样式Logo的唯一标识</param>
        /// <param name="style">Logo的样式</param>
        /// <param name="lod">Logo的细节层次</param>
        /// <returns>返回Logo在本地的存储路径。</returns>
        string GetLogoLocalPath(ResId Logoid, string style, int lod);
        
        /// <summary>
        /// 获取指定样式Res的本地路径(已过时)
        /// </summary>
        /// <param name="Logoid">样式Logo的唯一标识</param>
        /// <param name="style">Logo的样式</param>
        /// <returns>返回Logo在本地的存储路径。</returns>
        [System.Obsolete("已过时，请使用新接口：GetLogoLocalPath(ResId Logoid, string style, int lod)")]
        string GetLogoLocalPath(ResId Logoid, string style);

        /// <summary>
        /// 方法用于下载指定样式的资源。
        /// </summary>
        /// <param name="resid">资源标识。</param>
        /// <param name="style">风格类型。</param>
        /// <param name="lod">细节层次级别。</param>
        /// <param name="FileType">文件类别。</param>
        /// <param name="Processdel">用于指示下载进度的回调函数。</param>
        /// <param name="callback">用于指示图像处理结果的回调函数。</param>
        void DownLoadResByStyle(ResId resid, string style, int lod, GarreLor.FileCategory FileType, System.Action<GarreLor.DownloadProgress> Processdel, System.Action<DownLoadResultData> callback);

        /// <summary>
        /// 方法用于传递下载资源列表的参数。
        /// </summary>
        /// <param name="guidlist">资源标识列表。</param>
        /// <param name="style">风格类型。</param>
        /// <param name="lod">细节层次级别。</param>
        /// <param name="FileType">文件类别。</param>
        /// <param name="Processdel">用于指示下载进度的回调函数。</param>
        /// <param name="callback">用于指示图像处理结果的回调函数。</param>
        void DownLoadReslistByStyle(List<ResId> guidlist, string style, int lod, GarreLor.FileCategory FileType, System.Action<float> Processdel, System.Action<List<DownLoadResultData>> callback);

        /// <summary>
        /// 异步加载资源，根据指定的路径、样式、细节层次和回调函数进行资源加载。
        /// </summary>
        /// <param name="path">资源的路径。</param>
        /// <param name="style">资源的样式。</param>
        /// <param name="lodlevel">资源的细节层次级别。</param>
        /// <param name="CBforReload">资源重新加载时的回调函数。</param>
        void LoadAssetsAsyc(string path, string style, int lodlevel, ReLoadAssetCallBack CBforReload) ;
        /// <summary>
        /// 功能：异步加载贴图。调用方式：通过指定路径、细节层次和回调函数来异步加载贴图。
        /// </summary>
        /// <param name="path">要加载的贴图的路径。</param>
        /// <param name="CBforReload">贴图重新加载时的回调函数。</param>
        void LoadTexAsync(string path, string style, int lodlevel, System.Action<TexLoaderData?> CBforReload);
        /// <summary>
        /// 功能：初始化样式。调用方式：通过传入必要参数来初始化特定样式。
        /// </summary>
        /// <param name="Env">环境参数。</param>
        /// <param name="strCachePath">缓存路径。</param>
        /// <param name="style">样式名称。</param>
        /// <param name="callback">操作完成后的回调函数。</param>
        /// <param name="strUserName">用户名（可选）。</param>
        /// <param name="isNeedUpLoad">是否需要上传（可选）。</param>
        void InitStyle(NDREnv Env, string strCachePath, string style, DownLoadFinishedMultiStyles callback, string strUserName = null, bool isNeedUpLoad = false);
        /// <summary>
        /// Returns the database path for the given style.
        /// </summary>
        string GetDataBasePath(string styleName);
        /// <summary>
        /// Initializes the database for a style. finished gets a string result.
        /// </summary>
        void InitDBMulti(string styleName, System.Action<string>finished);
        /// <summary>
        /// Downloads the database with guid DBGuid for a style. finished gets a string result.
        /// </summary>
        void DownLoadDB(string styleName, string DBGuid, System.Action<string> finished);
    }

    /// <summary>
    /// 角色风格接口，定义了与角色风格配置相关的方法。
    /// </summary>
    public interface IRoleStyle
    {
        /// <summary>
        /// Opens the SQLite data connection for a style from dataPath.
        /// </summary>
        void InitSQLDataConnect(string styleName, string dataPath);
        /// <summary>
        /// Returns the role configs of a style keyed by role type.
        /// </summary>
        Dictionary<string, DEFORMATIONCONFIG> GetRoleConfigList(string styleName);
        /// <summary>
        /// The setters below store a parsed XML document as the given style's config.
        /// </summary>
        void SetRoleStyleConfig(string styleName, System.Xml.XmlDocument doc);
        void SetHumanBoneMappingConfig(string styleName,System.Xml.XmlDocument doc);
        void SetShaderConfig(string styleName,System.Xml.XmlDocument doc);
        /// <summary>
        /// 为指定风格和角色类型设置角色配置信息。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <param name="roleType">角色类型。</param>
        /// <param name="configInfo">包含角色形变和动画信息的 <see cref="DEFORMATIONCONFIG"/> 实例。</param>
        void SetRoleConfig(string styleName, string roleType, DEFORMATIONCONFIG configInfo);

        /// <summary>
        /// 获取指定风格的角色风格配置信息。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <returns>指定风格的角色风格配置信息。</returns>
        RoleStyleConfig GetRoleStyleConfig(string styleName);

        /// <summary>
        /// 获取指定风格和角色类型的角色配置信息。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <param name="roleType">角色类型。</param>
        /// <returns>指定风格和角色类型的角色配置信息。</returns>
        DEFORMATIONCONFIG GetRoleConfigByRoleType(string styleName, string roleType);

        /// <summary>
        /// 获取指定风格中满足特定条件的角色通用信息。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <param name="condition">查询条件。</param>
        /// <returns>满足条件的角色通用信息，若找到则返回该信息，否则返回 null。</returns>
        CommonInfo? GetRoleCommonInfo(string styleName, string condition);

        /// <summary>
        /// 设置指定风格的角色通用信息。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <param name="info">角色通用信息。</param>
        /// <returns>操作是否成功，成功返回 true，失败返回 false。</returns>
        bool SetRoleCommonInfo(string styleName, CommonInfo info);
        /// <summary>
        /// Returns the local category file path for a style.
        /// </summary>
        string GetLocalCategoryPath(string styleName);

        /// <summary>
        /// 获取本地所有分类文件的路径。
        /// </summary>
        /// <returns>包含所有本地分类文件路径的列表。</returns>
        List<string> GetAllLocalCatePaths();

        /// <summary>
        /// 初始化通用资源 GUID，从本地 JSON 文件加载配置信息并进行相关初始化操作。
        /// </summary>
        /// <param name="styleName">角色使用的风格名称。</param>
        /// <param name="ndrEnv">环境配置对象。</param>
        void InitCommonResGuidByLocalJson(string styleName, NDREnv ndrEnv);

        /// <summary>
        /// 获取指定风格和通用资源类型对应的 GUID 列表。
        /// </summary>
        /// <param name="styleName">角色使用的风格名称。</param>
        /// <returns>包含通用资源类型与对应 GUID 列表的字典。</returns>
        Dictionary<CONFIGTYPE, List<ResId>> GetCommonResGuid(string styleName);

        /// <summary>
        /// 检查指定风格的角色风格是否存在。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <returns>如果指定风格存在则返回 true，否则返回 false。</returns>
        bool IsExistRoleStyle(string styleName);

        /// <summary>
        /// 获取指定风格的 SQLite 数据库连接。
        /// </summary>
        /// <param name="styleName">风格名称。</param>
        /// <returns>指定风格的 SQLite 数据库连接，若不存在则返回 null。</returns>
        Mono.Data.Sqlite.SqliteConnection GetSQLConnect(string styleName);
    }

    /// <summary>
    /// 初始化模块完成后的回调函数委托类型。
    /// </summary>
    /// <param name="isSuccess">布尔值，指示模块初始化是否成功。</param>
    /// <param name="errorMsg">字符串，当初始化失败时提供错误信息。</param>
    public delegate void InitModuleFinished(bool isSuccess, string errorMsg);

	/// <summary>
	/// isSuccess reports whether the resource manager initialized.
	/// </summary>
	public delegate void InitResMgrFinished(bool isSuccess);
    /// <summary>
    /// Reports the result per style, with an error message on failure.
    /// </summary>
    public delegate void InitResMgrFinishedMulti(bool isSuccess, string style, string errorMsg);
    /// <summary>
    /// 存储资源管理器初始化所需信息的结构体。
    /// </summary>
    public struct InitResMgrInfo
    {
        /// <summary>
        /// 用户的用户名。
        /// </summary>
        public string StrUserName;

        /// <summary>
        /// 用户的密码。
        /// </summary>
        public string StrPaswd;

        /// <summary>
        /// 访问令牌，用于身份验证。
        /// </summary>
        public string AccessToken;

        /// <summary>
        /// 服务器的时间。
        /// </summary>
        public DateTime ServerTime;

        /// <summary>
        /// MAC 密钥，用于安全通信。
        /// </summary>
        public string MacKey;

        /// <summary>
        /// 用户的唯一标识符。
        /// </summary>
        public string UserId;
    }

    /// <summary>
    /// 资源管理器初始化结果的结构体。
    /// </summary>
    public struct InitResultInfo
    {
        /// <summary>
        /// 初始化是否成功。
        /// </summary>
        public bool initSuccess;

        /// <summary>
        /// 样式名称。
        /// </summary>
        public string style;

        /// <summary>
        /// 错误信息。
        /// </summary>
        public string errorMsg;
    }

}
