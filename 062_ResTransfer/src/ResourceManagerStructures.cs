/*
 * Defines the tag, coverage, language and Unity version constants used across the transfer code,
 * the per-file upload description whose GetFileTag builds a file's tag from its type, platform,
 * LOD, Unity version and style, and the result types an upload returns per file and in total.
 */
using System;
using System.Collections.Generic;

namespace ResTransfer
{
	/// <summary>
	/// Fixed tag strings; GetFileTag uses SOURCE, PACKAGE and CONFIG as prefixes, and PC_LOD0 has
	/// the shape it builds for a platform file: platform, underscore, LOD name.
	/// </summary>
	public class FileTags
	{
		#region tag name dic
		public const string PC = "pc";
		public const string PC_LOD0 = "pc_LOD0";
		public const string IOS = "ios";
		public const string ANDROID = "android";
		public const string PACKAGE = "package";
		public const string WEB = "web";
		public const string CONFIG = "config";
		public const string SOURCE = "source";
		public const string HREF = "href";
		public const string PNG = "png";
		public const string COVER = "cover";
		#endregion
	}

	public class CoverageType
	{
		public const string ORG_ND = "Org/nd/";
		public const string ORG_ND_OWNER = "Org/nd/OWNER";
	}
	public class LanguageType
	{
		public const string zh_CN = "zh-CN";
		public const string zh_HK = "zh-HK";
		public const string zh_TW = "zh-TW";
		public const string en_US = "en-US";
		public const string ja_JP = "ja-JP";
	}

	public class UnityVersion
	{
		public const string U3D2017_4_5f1 = "U3D2017.4.5f1";
	}

	/// <summary>
	/// Each instance gets a fresh GUID as strUploadID, which the upload service and task manager
	/// use as the key for its request and its progress entry.
	/// </summary>
	public class FileInfoData
	{
		public string strUploadID;
		public string strFilePath;
		public string strPlatForm;
		public string strFileType;
		public bool isPreview;
		public string strUnityVersion;

		private string strModuleVersion;

		public string strLodType;

		public string strStyleType;

		public Action<UploadProgress> ProgressAction = null;

		/// <summary>
		/// Preview form: strFileType and strLodType stay null, so GetFileTag matches no branch and
		/// returns an empty tag.
		/// </summary>
		public FileInfoData(string filepath)
		{
			strUploadID = Guid.NewGuid().ToString();
			strFilePath = filepath;
			strPlatForm = ResPlatform.CROSS.ToString().ToLower();
			isPreview = true;

			strUnityVersion = "";
			strModuleVersion = "";

			strStyleType = "";
		}

		/// <summary>
		/// Platform and style are stored lower-cased, file type and LOD as their enum names; a NONE
		/// LOD or style becomes an empty string, so GetFileTag skips it.
		/// </summary>
		public FileInfoData(string filepath, ResPlatform platform, ResFileType filetype, ResLod lodtype = ResLod.NONE, string unityversion = "", ResStyle styleType = ResStyle.NONE)
		{
			strUploadID = Guid.NewGuid().ToString();
			strFilePath = filepath;

			strPlatForm = platform.ToString().ToLower();
			strFileType = filetype.ToString();

			isPreview = false;

			if (lodtype != ResLod.NONE) strLodType = lodtype.ToString();
			else strLodType = "";
			strUnityVersion = unityversion;
			strModuleVersion = "";

			if (styleType != ResStyle.NONE) strStyleType = styleType.ToString().ToLower();
			else strStyleType = "";
		}

		/// <summary>
		/// Joins the parts with underscores in a fixed order per file type; for example, a
		/// PLATFORM_FILE for CROSS with no LOD, version U3D2017.4.5f1 and no style yields
		/// cross_U3D2017.4.5f1.
		/// </summary>
		public string GetFileTag()
		{
			string strTag = "";
			string strConnector = "_";
			if (strFileType == ResFileType.SOURCE.ToString())
			{
				strTag = FileTags.SOURCE;
				if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
				{
					strTag += strConnector + strStyleType;
				}
			}
			else if (strFileType == ResFileType.UNITY_PACKAGE.ToString())
			{
				strTag = FileTags.PACKAGE;
				// For packages the style is appended only when a Unity version is also present.
				if (!string.IsNullOrEmpty(strUnityVersion))
				{
					strTag += strConnector + strUnityVersion;
					if (!string.IsNullOrEmpty(strStyleType))
					{
						strTag += strConnector + strStyleType;
					}
				}
			}
			else if (strFileType == ResFileType.CONFIG.ToString())
			{
				strTag = FileTags.CONFIG;
				if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
				{
					strTag += strConnector + strStyleType;
				}
			}
			else if (strFileType == ResFileType.PLATFORM_FILE.ToString())
			{
				strTag = strPlatForm;
				if (!string.IsNullOrEmpty(strLodType) && strLodType != "NONE")
				{
					strTag += strConnector + strLodType;
				}
				if (!string.IsNullOrEmpty(strUnityVersion))
				{
					strTag += strConnector + strUnityVersion;
				}
				if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
				{
					strTag += strConnector + strStyleType;
				}
			}

			return strTag;
		}
	}

	/// <summary>
	/// bSuccess and ErrMsg describe the whole run, and uploadFileResults holds one entry per item
	/// that succeeded.
	/// </summary>
	public class UploadResult
	{
		public bool bSuccess;
		public string ErrMsg;
		public List<UploadFileResult> uploadFileResults;

		public UploadResult(bool bSuccess, string err, List<UploadFileResult> FileResults)
		{
			this.bSuccess = bSuccess;
			this.ErrMsg = err;
			this.uploadFileResults = FileResults;
		}
		public UploadResult()
		{
		}
	}

	public class UploadFileResult
	{
		/// <summary>
		/// 上传文件Tag标签
		/// </summary>
		public string FileTag;
		/// <summary>
		/// 上传缩略图Tag标签
		/// </summary>
		public string LogoTag;

		public string DentryId;
		public string FileMD5;
		public Int64 FileSize;
		public string FileCreateTime;
		public string FileExt;
		public string FileServerPath;
		public string FileMime;

		/// <summary>
		/// 上传结果
		/// </summary>
		public bool bSuccess;
		/// <summary>
		/// The upload service treats non-empty text here as a failure even when bSuccess is true.
		/// </summary>
		public string FileUploadErrMsg;
	}
}
