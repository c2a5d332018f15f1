using ResTransfer.RequestService;
using ResTransfer.TaskMgr;

namespace ResTransfer.Upload
{
    /// <summary>
    /// 文件上传状态
    /// </summary>
    public enum ResUploadStatus
    {
        /// <summary>
        /// 获取凭证中
        /// </summary>
        Request,
        /// <summary>
        /// 被取消了
        /// </summary>
        Abort
    }

    /// <summary>
    /// 动态获取上传速度
    /// </summary>
    /// <returns>速度</returns>
    public delegate long UploadSpeed();
}
