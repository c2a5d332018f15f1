
/*
 * Enumerations for download priority and for the status of a download task.
 */
namespace PriviZo.Network.ContentManager
{
    /// <summary>下载优先级</summary>
    public enum DownloadPriority
    {
        /// <summary>
        /// The numbers rise with priority, from Low at -1 to Super at 2.
        /// </summary>
        Low = -1,
        Middle = 0,
        High = 1,
        Super = 2
    }


    public enum DownloadStatus
    {
        //资源处于等待下载状态
        Wait,
        //资源已启动下载，并且正在下载
        Downloading,
        //下载任务处于暂停状态
        Pause,
        //下载任务已完成
        Complete,
        //下载任务进入错误状态
        Error,
        Remove,
    }

}
