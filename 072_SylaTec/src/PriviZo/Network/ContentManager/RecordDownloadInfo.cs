/*
 * Plain serializable record of one download, written to and read from JSON by RecordDownload.
 * Per-file data lives in the parallel arrays url, downloaded, downloadLength and savePath, indexed
 * by file.
 */
namespace PriviZo.Network.ContentManager
{
  using System;

  [Serializable]
  public class RecordDownloadInfo
  {
    public string identifier;

    public string itemName;

    public string tip;

    public float totalProgress;

    public DownloadPriority downloadPriority;

    public string[] url;

    /// <summary>
    /// downloaded[i] is compared with downloadLength[i] to decide completion.
    /// </summary>
    public int[] downloaded;

    public int[] downloadLength;

    public string[] savePath;

    /// <summary>
    /// 下载完成后加载的额外路径
    /// </summary>
    public string[] additionalPath;

    public string coverUrl;
    
    public long finishTime;

    public string subCategory;
    public string TitleName;
    /// <summary>
    /// .image .Video
    /// </summary>
    public string formatType;
    /// <summary>
    /// 预估手机上所有资源长度，UI数据显示使用
    /// 由于有immNum限流，单个请求的chunked长度无法获得
    /// </summary>
    public long lastTotalLength;
    public long lastUpdateDateTime;
    /// <summary>
    /// 是否忽略已下载内容，不验证是否下载完成，直接视为下载完成（纯图片）
    /// </summary>
    public bool ignoreDownloaded;
  }
}
