using System;

namespace ResTransfer.HttpClient.QUANONEXHttpClient.Bean
{
	/// <summary>
	/// Exception carrying the error code, request URL and message text of a failed response. The
	/// lowercase message field is separate from Exception.Message; setting it does not change what
	/// Message returns.
	/// </summary>
	[Serializable]
	public class  ErrorMsgInfo: Exception
	{
		/// <summary>
		/// Response 返回的错误类型
		/// </summary>
		public String code;
		/// <summary>
		/// request的地址
		/// </summary>
		public String url;
		/// <summary>
		/// response findMap集合的字符串
		/// </summary>
		public String message;

		public ResponseErrorMsgInfo responseErrorMsgInfo;
	}

	/// <summary>
	/// Mirrors the error body of a response. The constants below are code values compared against
	/// code.
	/// </summary>
	[Serializable]
	public class  ResponseErrorMsgInfo
	{
		public String code;
		public String detail;
		public String host_id;
		public String message;
		public String request_id;
		public String server_time;

        // http 错误码 对照关系
        /// <summary>
        /// 分类组名称重复 VR_COPYMAP_400
        /// </summary>
        const String VR_COPYMAP_TITLE_ILLEGAL = "VR_LIFE/VR_COPYMAP_TITLE_ILLEGAL";
        /// <summary>
        /// 分类组 不存在 VR_COPYMAP_400
        /// </summary>
        const String VR_COPYMAP_NOT_EXISTS = "VR_LIFE/VR_COPYMAP_NOT_EXISTS";
        /// <summary>
        /// 分类组描述非法 VR_COPYMAP_400
        /// </summary>
        const String VR_COPYMAP_DESCRIPTION_ILLEGAL = "VR_LIFE/VR_COPYMAP_DESCRIPTION_ILLEGAL";
        /// <summary>
        /// 分类组名称长度超过 128 VR_COPYMAP_400
        /// </summary>
        const String VR_COPYMAP_CATALOG_NAME_ILLEGAL = "VR_LIFE/VR_COPYMAP_CATALOG_NAME_ILLEGAL";
        /// <summary>
        /// 服务名称已经存在 404 NOT FOUND
        /// </summary>
        const String CATALOG_SERVICE_NAME_IS_EXIST = "VR_LIFE/CATALOG_SERVICE_NAME_IS_EXIST";
        /// <summary>
        /// session不能为空 
        /// </summary>
        const String VR_COPYMAP_RESOURCE_SESSION_NOT_EMPTY = "VR_LIFE/VR_COPYMAP_RESOURCE_SESSION_NOT_EMPTY";
        /// <summary>
        /// dentry_id不能为空 
        /// </summary>
        const String VR_COPYMAP_RESOURCE_DENTRY_NOT_EMPTY = "VR_LIFE/VR_COPYMAP_RESOURCE_DENTRY_NOT_EMPTY";
        /// <summary>
        /// resource_version不能为空 
        /// </summary>
        const String VR_COPYMAP_RESOURCE_VERSION_NOT_EMPTY = "VR_LIFE/VR_COPYMAP_RESOURCE_VERSION_NOT_EMPTY";
        /// <summary>
        /// resource_id不能为空 
        /// </summary>
        const String VR_COPYMAP_RESOURCE_ID_NOT_EMPTY = "VR_LIFE/VR_COPYMAP_RESOURCE_ID_NOT_EMPTY";
        /// <summary>
        /// 操作用户和资源用户不匹配
        /// </summary>
        const String VR_COPYMAP_USER_MISMATCH = "VR_LIFE/VR_COPYMAP_USER_MISMATCH";

        /// <summary>
        /// 已存在重定名的服务
        /// </summary>
        /// <returns></returns>
        public bool IsCatalogNameExist()
		{
			// Exact, case-sensitive match against the full "VR_LIFE/..." code.
			return this.code == CATALOG_SERVICE_NAME_IS_EXIST;
		}
	}

}
