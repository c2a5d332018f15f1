using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// 模型导入 导出操作
    /// </summary>
    public delegate void LocalResourcesInfoAddFinishs(List<LocalResInfo> listLocalResInfo, string errMsg);//模型导入 add完成回调
    /// <summary>
    /// The dictionary shapes of these import callbacks are defined by their callers; errMsg carries
    /// the failure text for each operation.
    /// </summary>
    public delegate void AddLocalResourcesFinish(Dictionary<string,string> dicFiles,string errMsg);//模型导入 add完成回调
    public delegate void AddLocalResourcesFinishs(Dictionary<string, BasicModel> dicFiles, string errMsg);//模型导入 add完成回调
    public delegate void ExportCacheFinish(List<string> listGuids, string errMsg);//模型导出 add完成回调
    public delegate void ExportCacheFinishs(List<BasicModel> listGuids, string errMsg);//模型导出 add完成回调
    public delegate void ImportCacheFinish(List<string> listGuids,string errMsg);//cache导入 完成回调
    public delegate void ImportResFinish(List<BasicModel> listModels,string errMsg);
    internal delegate void GetCheckedFilesFinish(List<LocalResInfo> dicHasFils, List<LocalResInfo> dicTaskFiles, string errMsg);
    /// <summary>
    /// Receives the computed MD5 as a string.
    /// </summary>
    internal delegate void GetMd5Finish(string md5code);//获取文件md5完成回调

    /// <summary>
    /// 获取下载信息
    /// </summary>
    public delegate void GetInfoFinish(DataInfo data);
    public delegate void CheckResExistFinish(bool bExist);//查询指定模型是否存在
    public delegate void CheckResNeedUpdateFinish(bool bNeedt);//查询指定模型是否需要更新
    public delegate void GetProgressIsSuccess(bool bSuccess);//查询指定模型是否需要更新
    public delegate string GetTaskNetSpeed(double size);// 自定义下载文言

    /// <summary>
    /// 二次开发渠道下载
    /// </summary>
    /// <param name="infos"></param>
    public delegate void GetListFilesFinished(bool infos);
    /// <summary>
    /// 二次开发渠道下载
    /// </summary>
    /// <param name="infos"></param>
    internal delegate void GetDownloadInfosFinished(List<DownloadBody> infos, string error);
    /// <summary>
    /// 二次开发渠道下载
    /// </summary>
    /// <param name="info"></param>
    internal delegate void GetDownloadInfoFinished(DownloadBody info, string error);


    /// <summary>
    /// 加载完成回调
    /// </summary>
    public delegate void LoadAssetsFinish(List<ResLoaderData> datas);//加载资源列表完成
    /// <summary>
    /// Invoked once per load with the loader's result; on failure the result can carry errorMsg, as
    /// for a None loader type.
    /// </summary>
    public delegate void DelegateLoadFinished(ResLoaderData baseResLoaderFinish);

    /// <summary>
    /// 加载进度
    /// </summary>
    /// <returns></returns>
    public delegate float LoadProgress();

    /// <summary>
    /// 拷贝文件回调
    /// </summary>
    /// <param name="param"></param>
    internal delegate void CopyCallBack(CopyFileParam param);
    /// <summary>
    /// 下载进度
    /// </summary>
    /// <returns></returns>
    public delegate double DownloadProgress();
    /// <summary>
    /// 下载速度
    /// </summary>
    /// <returns></returns>
    public delegate long DownloadSpeed();
    /// <summary>
    /// UI显示用 byte转成MB
    /// </summary>
    /// <returns></returns>
    public delegate void UpdateSingleNetSpeed();
    /// <summary>
    /// 下载模型回调
    /// </summary>
    /// <param name="dataInfo"></param>
    public delegate void GetDataFinished(ContinueDatas dataInfo);
    /// <summary>
    /// 下载文件回调
    /// </summary>
    /// <param name="info"></param>
    public delegate void GetFileFinished(DownloadData info);
    /// <summary>
    /// 获取批量模型下载信息回调
    /// </summary>
    /// <returns></returns>
    public delegate void GetFilesFinished(List<DownloadData> infos);
    /// <summary>
    /// 获取文件长度
    /// </summary>
    /// <returns></returns>
    public delegate void GetFileBytesFinished(FilesByteSize fileBytes);
    /// <summary>
    /// 获取文件长度
    /// </summary>
    /// <returns></returns>
    public delegate void GetFilesSizeFinished();

    /// <summary>
    /// 获取Logo
    /// </summary>
    /// <returns></returns>
    public delegate void GetLogoFinished(DownLoadLogoData infodata);

    /// <summary>
    /// 获取logo列表
    /// </summary>
    /// <returns></returns>
    public delegate void GetLogosFinished(List<DownLoadLogoData> infodatas);

}
