/*
 * Holds the data types around transfers: the JSON body with its inode details, the request and
 * result records for downloads, thumbnail descriptions with their tag builder, the full resource
 * description, list wrappers for category and resource queries, and coverage targets. Thumbnail
 * items are sent by the upload service alongside files. ResourceInfoData keeps its dependency list
 * inside customProperties under the fixed key DependList, written and read by a matching pair of
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ResTransfer.Common.HttpClient;
using ResTransfer.RequestInterface;
using ResTransfer.RequestService;
using ResTransfer.TaskMgr;

namespace ResTransfer
{
	/// <summary>
	/// Field names are snake_case keys of a JSON body, and inode starts as an empty item, so it is
	/// not null after construction.
	/// </summary>
	[Serializable]
	class CsUploadBody
	{
		public string dentry_id;
		public string file_path;
		public string service_id;
		public string parent_id;
		public string path;
		public int type;
		public string inode_id;
		public string name;
		public int scope;
		public string uid;
		public int hits;
		public string create_at;
		public string update_at;
		public string expire_at;
		public int flag;
		public int valid;
		public string s3_url;
		public InodeItem inode = new InodeItem();

		[Serializable]
		public class InodeItem
		{
			public int size;
			public string inode_id = string.Empty;
			public string md5 = string.Empty;
			public string mime = string.Empty;
			public string ext = string.Empty;
			public string create_at = string.Empty;

		}
	}

	/// <summary>
	/// The parameterless constructor leaves every property unset, including DownloadID.
	/// </summary>
	public class DownloadInfoData
	{
		public DownloadInfoData()
		{

		}

		/// <summary>
		/// The defaults describe a cross-platform source file for U3D2017.4.5f1, and each call gets
		/// a new GUID as DownloadID.
		/// </summary>
		public DownloadInfoData(string resourceId, string localPath, ResFileType filetype = ResFileType.SOURCE,
			 ResPlatform platform = ResPlatform.CROSS, ResLod lod = ResLod.NONE, string unityversion = UnityVersion.U3D2017_4_5f1, ResStyle styleType = ResStyle.NONE)
		{
			DownloadID = Guid.NewGuid().ToString();
			ResourceId = resourceId;
			LocalFloder = localPath;
			FileType = filetype;
			// Platform is lower-cased, and so is style, with a NONE style stored as empty; LodType
			// keeps the enum name, so its default is the text NONE rather than an empty string.
			Platform = platform.ToString().ToLower();
			LodType = lod.ToString();
			U3DVersion = unityversion;
			ModuleVersion = "";
			StyleType = (styleType == ResStyle.NONE) ? "" : styleType.ToString().ToLower();
		}

		public string DownloadID
		{
			get;
			set;
		}

		public string UserID
		{
			get;
			set;
		}

		public string ResourceId
		{
			get;
			set;
		}

		public string LocalFloder
		{
			get;
			set;
		}

		public ResFileType FileType
		{
			get;
			set;
		}

		public string Platform
		{
			get;
			set;
		}

		public string LodType
		{
			get;
			set;
		}
		public string ExistFilePath
		{
			get;
			set;
		}
		public bool IsAlwaysDown
		{
			get;
			set;
		}

		public string U3DVersion
		{
			get;
			set;
		}

		private string ModuleVersion
		{
			get;
			set;
		}

		public string StyleType
		{
			get;
			set;
		}
	}
}

namespace ResTransfer
{
    public class DownloadResult
    {
		public string DownloadID
		{
			get;
			set;
		}
		public string ResourceId
		{
			get;
			set;
		}
		public string LocalPath
		{
			get;
			set;
		}

		public string FileMD5
		{
			get;
			set;
		}

		public string Platform
		{
			get;
			set;
		}

		public string FileSize
		{
			get;
			set;
		}

		public string Error
		{
			get;
			set;
		}

		public string FileTag
		{
			get;
			set;
		}

		public string LastUpdateTime
		{
			get;
			set;
		}

		/// <summary>
		/// FileSize, Platform, FileTag and LastUpdateTime start as empty strings, while FileMD5
		/// stays null until it is set.
		/// </summary>
		public DownloadResult(string strID, string strResourceID, string strLocalPath, string strError)
		{
			DownloadID = strID;
			ResourceId = strResourceID;
			LocalPath = strLocalPath;
			Error = strError;
			FileSize = "";
			Platform = "";
			FileTag = "";
			LastUpdateTime = "";
		}

    }

	#region 资源模块 结构体
	/// <summary>
	/// A thumbnail or preview image to upload next to the resource files; the upload service sends
	/// it with GetLogoTag as its tag.
	/// </summary>
	public class LogoInfoItem
	{
		/// <summary>
		/// 缩略图的唯一ID
		/// </summary>
		public string strUploadID;

		/// <summary>
		/// 缩略图的本地路径
		/// </summary>
		public string strFilePath;

		/// <summary>
		/// 上传缩略图类型 （Thumb、 Preview）
		/// </summary>
		public string strLogoType;

		/// <summary>
		/// 如果是预览图，那么该预览图的拍摄位置（不传为自动截图）
		/// </summary>
		public string strCamPosition;

		/// <summary>
		/// 缩略图的大小类型 （大、中、小）
		/// </summary>
		public string strLogoLodType;

		/// <summary>
		/// CamPosition and LogoSize values of NONE become empty strings, and the logo type keeps
		/// its enum name.
		/// </summary>
		public LogoInfoItem(string filePath, LogoType logoType, CamPosition cam, LogoSize lod)
		{
			strUploadID = Guid.NewGuid().ToString();
			strFilePath = filePath;
			strLogoType = logoType.ToString();
			if (cam != CamPosition.NONE) strCamPosition = cam.ToString();
			else strCamPosition = "";
			if (lod != LogoSize.NONE) strLogoLodType = lod.ToString();
			else strLogoLodType = "";
		}

		/// <summary>
		/// Examples: PartResPreview gives png; Thumb with a size gives Thumb_ followed by the size
		/// name; Preview gives Preview, then the camera position and the size when they are set;
		/// GIF gives GIF; any other type gives an empty tag.
		/// </summary>
		public string GetLogoTag()
		{
			string strTag = "";
			string strConnector = "_";
			if (strLogoType == LogoType.PartResPreview.ToString())
			{
				strTag = FileTags.PNG;
			}
			else if (strLogoType == LogoType.Thumb.ToString())
			{
				strTag = LogoType.Thumb.ToString();
				if (!string.IsNullOrEmpty(strLogoLodType) && strLogoLodType != "NONE")
					strTag += strConnector + strLogoLodType;

			}
			else if (strLogoType == LogoType.Preview.ToString())
			{
				strTag = LogoType.Preview.ToString();
				if (!string.IsNullOrEmpty(strCamPosition) && strCamPosition != "NONE") strTag += strConnector + strCamPosition;
				if (!string.IsNullOrEmpty(strLogoLodType) && strLogoLodType != "NONE") strTag += strConnector + strLogoLodType;
			}
			else if (strLogoType == LogoType.GIF.ToString())
			{
				strTag = LogoType.GIF.ToString();
			}
			return strTag;
		}
	}

	public class ResourceInfoData
	{
		/// <summary>
		/// 标题
		/// </summary>
		public string title;
		/// <summary>
		/// 语言
		/// </summary>
		public string language;
		/// <summary>
		/// 说明
		/// </summary>
		public string discription;
		/// <summary>
		/// 资源标识
		/// </summary>
		public string ResourceID;
		/// <summary>
		/// 是否成功
		/// </summary>
		public bool IsSuccess;
		/// <summary>
		/// 全球化标题
		/// </summary>
		public Dictionary<string, string> globalTitle = new Dictionary<string, string>();
		/// <summary>
		/// 全球化描述
		/// </summary>
		public Dictionary<string, string> globalDescription = new Dictionary<string, string>();
		/// <summary>
		/// 全球化标签
		/// </summary>
		public Dictionary<string, List<string>> globalTags = new Dictionary<string, List<string>>();
		/// <summary>
		/// 全球化关键字
		/// </summary>
		public Dictionary<string, List<string>> globalKewords = new Dictionary<string, List<string>>();
		/// <summary>
		/// 关键字
		/// </summary>
		public List<string> keywords = new List<string>();
		/// <summary>
		/// 资源标签（定制化，如：人像类，通用）
		/// </summary>
		public List<string> tags = new List<string>();
		/// <summary>
		/// 自定义属性
		/// "Config":配置文件中总文件个数
		/// </summary>
		public Hashtable customProperties = new Hashtable();
		/// <summary>
		/// 生命周期
		/// </summary>
		public LifeCycleItem lifeCycle = new LifeCycleItem();
		/// <summary>
		/// 教育信息
		/// </summary>
		public EducationInfoItem educationInfo = new EducationInfoItem();
		/// <summary>
		/// 版权
		/// </summary>
		public CopyRightItem copyright = new CopyRightItem();
		/// <summary>
		/// 在多种子体系中的位置描述信息（多种子体系信息）
		/// </summary>
		public Dictionary<string, List<CategoryItem>> categoryInfo = new Dictionary<string, List<CategoryItem>>();

		/// <summary>
		/// 投放主体信息（多种子体系信息）
		/// </summary>
		public List<CoverageItem> coverages = new List<CoverageItem>();
	
		/// <summary>
		/// 相关链接
		/// </summary>
		public List<RelationItem> relations = new List<RelationItem>();

		/// <summary>
		/// 预览图地址
		/// Key:tag名 如："pc_LOD0"
		/// Value:文件地址
		/// </summary>
		public Dictionary<string, string> preview = new Dictionary<string, string>();
		/// <summary>
		/// 平台信息
		/// Key:tag名 如："pc_LOD0"
		/// Value:平台信息集合
		/// </summary>
		public Dictionary<string, TechInfoItem> techInfoData = new Dictionary<string, TechInfoItem>();
		/// <summary>
		/// Best gif
		/// </summary>
		public string PreviewFile = "";

		/// <summary>
		/// 缩略图信息列表
		/// </summary>
		public List<LogoInfoItem> logoInfoData = new List<LogoInfoItem>();

		public string ErrorMsg = "";

		/// <summary>
		/// 创建资源的用户
		/// </summary>
		public string UserID = "";

		/// <summary>
		/// 资源流程标识
		/// </summary>
		private string resTaskID;

		/// <summary>
		/// Each instance gets its own GUID as task ID, which is exposed read-only through ResTaskID
		/// and never changed afterwards.
		/// </summary>
		public ResourceInfoData()
		{
			this.resTaskID = Guid.NewGuid().ToString();
		}

		public string ResTaskID
		{
			get { return this.resTaskID; }
		}

		/// <summary>
		/// Adds or overwrites the preview path for the given tag.
		/// </summary>
		public void SetPreview(string logoTag, string strPreviewPath)
		{
			preview[logoTag] = strPreviewPath;
		}

		/// <summary>
		/// Returns null when the dictionary is null or the key is missing, because TryGetValue
		/// overwrites the preallocated item with null on a miss.
		/// </summary>
		public TechInfoItem GetTeckInfoItemByKey(string strKey)
		{
			if (techInfoData == null || techInfoData.Count < 0)
			{
				return null;
			}

			TechInfoItem techInfoItem = new TechInfoItem();
			techInfoData.TryGetValue(strKey, out techInfoItem);

			return techInfoItem;
		}

		/// <summary>
		/// Stores the given list itself under DependList and replaces any earlier entry.
		/// </summary>
		public void SetDependResList(List<string> listRes)
		{
			if (customProperties.ContainsKey("DependList"))
			{
				customProperties["DependList"] = listRes;
			}
			else
			{
				customProperties.Add("DependList", listRes);
			}
		}

		/// <summary>
		/// The dependency list kept by SetDependResList, or read back from the server's JSON; empty when there is none.
		/// </summary>
		public List<string> GetDependResList()
		{
			// The Hashtable indexer yields null for a missing key, and that falls through to an
			// empty list.
			object list = customProperties["DependList"];
			if (list is Newtonsoft.Json.Linq.JArray)
			{
				return ((Newtonsoft.Json.Linq.JArray)list).ToObject<List<string>>();
			}
			// A stored List<string> is returned as a copy, so a caller changing the result does
			// not alter the stored list.
			return list is List<string> ? new List<string>((List<string>)list) : new List<string>();
		}

	}


	/// <summary>
	/// IsSuccess defaults to false here, while ResListInfoData starts with it set to true.
	/// </summary>
	public class CategoryInfoData
	{
		/// <summary>
		/// 总数
		/// </summary>
		public int nTotal;
		public bool IsSuccess;
		public List<ResCategoryItem> listCategory = new List<ResCategoryItem>();
		public string ErrorMsg = "";
	}


	public class ResListInfoData
	{
		/// <summary>
		/// 总数
		/// </summary>
		public int nTotal;
		public List<ResourceInfoData> listRes = new List<ResourceInfoData>();
		public bool IsSuccess = true;
		public string ErrorMsg = "";
	}


	#endregion



	#region 投放主体 结构体
	/// <summary>
	/// The four-argument constructor fills every property, while the empty one leaves them all
	/// null.
	/// </summary>
	public class CoverageInfoData
	{
		public CoverageInfoData(){}
		public CoverageInfoData(string strtarget, string targetType, string strstrategy, string targetTitle)
		{
			target = strtarget;
			target_type = targetType;
			strategy = strstrategy;
			target_title = targetTitle;
		}

		/// <summary>
		/// 资源投放主体标识
		/// </summary>
		public string target { get; set; }
		/// <summary>
		/// 资源投放主体类型
		/// </summary>
		public string target_type { get; set; }
		/// <summary>
		/// 资源投放路径
		/// </summary>
		public string strategy { get; set; }
		/// <summary>
		/// 资源投放路径中文描述
		/// </summary>
		public string target_title { get; set; }
	}
	#endregion


}
