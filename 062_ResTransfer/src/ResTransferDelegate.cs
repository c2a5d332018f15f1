using System.Collections.Generic;
using ResTransfer.RequestInterface;
using ResTransfer.RequestService;
using ResTransfer.Upload;


namespace ResTransfer
{

    #region upload

    /// <summary>
    /// 上传多个资源文件完成后的回调
    /// </summary>
    /// <param name="result">上传文件的结果列表</param>
    public delegate void UploadFilesFinished(List<UploadResult> result);

    /// <summary>
    /// 上传单个文件完成后的回调
    /// </summary>
    /// <param name="result">上传文件的结果</param>
    public delegate void UploadFileFinished(UploadResult result);

    #endregion

    /// <summary>
    /// 获取asset列表完成后的回调
    /// </summary>
    /// <param name="resListInfor">asset列表信息</param>
    public delegate void GetResListFinished(ResListInfoData resListInfor);

    /// <summary>
    /// 获取asset数量完成后的回调
    /// </summary>
    /// <param name="nCount">asset数量</param>
    public delegate void GetCountFinished(int nCount);

    /// <summary>
    /// 上传asset文件进度回调（字典：key：文件类型，value：上传进度）
    /// </summary>
    /// <param name="progressActions">上传进度</param>
    public delegate void UploadProgressActions(Dictionary<string, float> progressActions);

    /// <summary>
    /// 根据稠密ID获取某个asset详情完成后的回调
    /// </summary>
    /// <param name="resInfor">asset详情</param>
    public delegate void GetResourceDetailFinished(ResourceInfoData resInfor);

    /// <summary>
    /// 获取多个asset详情完成后的回调
    /// </summary>
    /// <param name="resInfors">asset详情列表</param>
    public delegate void GetResourceDetailsFinished(List<ResourceInfoData> resInfors);

    /// <summary>
    /// 创建asset完成后回调
    /// </summary>
    /// <param name="resInfor">asset信息</param>
    public delegate void CreateResourceFinished(ResourceInfoData resInfor);

    /// <summary>
    /// 更新asset完成后的回调
    /// </summary>
    /// <param name="resInfor">asset信息</param>
    public delegate void UpdateResourceFinished(ResourceInfoData resInfor);

    /// <summary>
    /// 删除asset完成后的回调
    /// </summary>
    /// <param name="bSuccess">成功</param>
    /// <param name="strErrorMsg">错误原因</param>
    public delegate void DeleteResourceFinished(bool bSuccess, string strErrorMsg);

    /// <summary>
    /// 改变asset的生命周期完成后的回调
    /// </summary>
    /// <param name="bSuccess">成功标志</param>
    /// <param name="errMsg">失败原因</param>
    public delegate void ChangeLifeCycleFinished(bool bSuccess, string errMsg);

    #region download

    /// <summary>
    /// 下载多个资源文件完成后的回调
    /// </summary>
    /// <param name="result">下载的文件结果</param>
    public delegate void GetResFilesFinished(List<DownloadResult> result);

    /// <summary>
    /// 下载指定资产目录下的多个资源文件完成后的回调
    /// </summary>
    /// <param name="result">下载的文件结果</param>
    public delegate void GetLocalResFilesFinished(List<DownloadResult> result);

    /// <summary>
    /// 下载一个资源文件完成后的回调
    /// </summary>
    /// <param name="result">下载的文件结果</param>
    public delegate void GetResFileFinished(DownloadResult result);

    /// <summary>
    /// 下载进度的回调
    /// </summary>
    /// <returns>下载进度</returns>
    public delegate double DownloadProgress();

    #endregion

    /// <summary>
    /// 获取主机地址的回调
    /// </summary>
    /// <param name="host">主机地址</param>
    public delegate void GetHostFinished(string host);

    /// <summary>
    /// 上传单个文件进度的回调
    /// </summary>
    /// <returns>单个文件上传进度</returns>
    public delegate float UploadProgress();

    /// <summary>
    /// 获取资产类别树的回调
    /// </summary>
    /// <param name="categoryData">资产类别树信息</param>
    public delegate void GetResCategoryInfoFinished(CategoryInfoData categoryData);

    /// <summary>
    /// 获取附件的回调
    /// </summary>
    /// <param name="isExit">true：存在；false：不存在</param>
    /// <param name="strPath">本地保存的路径</param>
    public delegate void GetResLogoInfoFinished(bool isExit, string strPath);

    /// <summary>
    /// 获取附件权限的回调
    /// </summary>
    /// <param name="listcoverageinfobody">权限列表</param>
    public delegate void GetCoverageFinished(List<CoverageInfoBody> listcoverageinfobody);

    /// <summary>
    /// 更新图片的回调
    /// </summary>
    /// <param name="bSuccess">true：成功；false：失败</param>
    /// <param name="ErrorMsg">错误原因</param>
    public delegate void UpdateResourceLogoFinished(bool bSuccess, string ErrorMsg);

    /// <summary>
    /// 获取标签列表的回调
    /// </summary>
    /// <param name="dicTags">标签列表key：标签组id，value：标签组下的标签列表</param>
    public delegate void GetTagsFinished(Dictionary<string, List<string>> dicTags);

    #region Relation

    /// <summary>
    /// 获取资源依赖列表
    /// </summary>
    /// <param name="listIDs">依赖资源列表</param>
    public delegate void GetResRelationIDsFinished(List<string> listIDs);

    /// <summary>
    /// 获取唯一的资源名称
    /// </summary>
    /// <param name="resName">给定唯一必须以"-"结尾</param>
    /// <param name="errMsg">错误信息</param>
    public delegate void GetUniqueName(string resName, string errMsg);

    /// <summary>
    /// 组件初始化完成的回调
    /// </summary>
    /// <param name="strUserID">用户ID</param>
    /// <param name="strErrorMsg">错误信息</param>
    public delegate void CompoentInitFinished(string strUserID, string strErrorMsg);

    #endregion
}
