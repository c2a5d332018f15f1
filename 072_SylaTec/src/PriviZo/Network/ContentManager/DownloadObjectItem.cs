/*
 * Describes one downloadable item made of one or more files, held as parallel per-file lists.
 * CreateDownThread builds one DownloadThread per url into a queue, and StartDownload takes the
 * first one off the queue and begins it. The first callback handed to each thread starts the next
 * queued thread, so files run one after another. Only when the queue is empty is downLoadComplete
 * called, with the uniqueId of the item the thread reports. AbortAll stops the running thread and
 * every queued one, and the two length helpers sum the per-file byte counts.
 */
namespace PriviZo.Network.ContentManager
{
  using System;
  using System.Collections.Generic;
  using Newtonsoft.Json;
  using UnityEngine;
  using UnityEngine.Assertions;
  public class DownloadObjectItem
  {
    /// <summary>
    /// 唯一id
    /// </summary>
    public int uniqueId;

    /// <summary>
    /// 名称
    /// </summary>
    public string itemName;

    /// <summary>
    /// 下载状态（暂停，下载中等）
    /// </summary>
    public DownloadStatus downloadStatus;

    /// <summary>
    /// 开始下载时间
    /// </summary>
    public long startDownloadTime;

    /// <summary>
    /// 标识符
    /// </summary>
    public string identifier;

    public float totalProgress;

    public object customParam;

    /// <summary>
    /// Queue of threads not yet started, in url order; StartDownload and each thread callback take
    /// from its head. Excluded from JSON.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore] public List<DownloadThread> DownloadThreads;

    [Newtonsoft.Json.JsonIgnore] private DownloadThread _currentDownloadThread;

    public string tip;

    public DownloadPriority downloadPriority;

    // for muilte file.
    public List<string> url;
    /// <summary>
    /// Per-file lists share indexes with url: entry i of each describes the file at url[i].
    /// </summary>
    public List<float> progress;
    public List<int> downloaded;
    public List<int> downloadLength;
    public List<string> fileSavePath;

    public string subCategory;
    public string coverUrl;
    public string TitleName;
    /// <summary>
    /// 预估手机上所有资源长度，UI数据显示使用
    /// 由于有immNum限流，单个请求的chunked长度无法获得
    /// </summary>
    public long lastUpdateDateTime;
    public long lastTotalLength;

    /// <summary>
    /// 下载完成时间
    /// </summary>
    public long finishTime;

    /// <summary>
    /// .image .Video
    /// </summary>
    public string formatType;

    /// <summary>
    /// 是否忽略已下载内容，不验证是否下载完成，直接视为下载完成（纯图片）
    /// </summary>
    public bool ignoreDownloaded;

    // for custom.
    public void CreateDownThread(HttpDownloadBigFileManager.OnDownloadObjectCompleteDelegate downLoadComplete, HttpDownloadBigFileManager.OnDownloadObjectProgressDelegate downloadObjectProgress)
    {
      if (DownloadThreads == null)
      {
        DownloadThreads = new List<DownloadThread>();
      }

      // url, fileSavePath and downloaded must each hold at least url.Count entries; calling again
      // appends a second set of threads to the queue.
      for (var i = 0; i < url.Count; ++i)
      {
        var downloadUrlClass         = new DownloadUrlClass();
        downloadUrlClass.url         = url[i];
        downloadUrlClass.fileSavePath = fileSavePath[i];
        downloadUrlClass.downloaded  = downloaded[i];
        downloadUrlClass.index        = i;
        downloadUrlClass.ignoreDownloaded = ignoreDownloaded;
        var downloadThread           = new DownloadThread((objectItem, index) =>
        {
          // When one file's thread fires this callback, the next queued file starts; only the last
          // file reaches downLoadComplete, with that thread's index.
          if (DownloadThreads.Count > 0)
          {
            // Tracked so AbortAll can stop the file now running.
            var thread = _currentDownloadThread = DownloadThreads[0];
            DownloadThreads.RemoveAt(0);
            thread.BeginDownloadFiles();
          }
          else
          {
            UnityEngine.Debug.LogWarning("真的下载完成");
            downLoadComplete(objectItem.uniqueId, index);
          }
        }, (objectItem, index, download, length, states) =>
        {
          downloadObjectProgress(objectItem.uniqueId, index, download, length,states);
        }, downloadUrlClass, this);

        DownloadThreads.Add(downloadThread);
      }
    }

    public bool StartDownload()
    {
      // False when CreateDownThread never ran or every thread has already been taken.
      if (DownloadThreads == null || DownloadThreads.Count <= 0)
        return false;

      _currentDownloadThread = DownloadThreads[0];
      DownloadThreads.RemoveAt(0);

      _currentDownloadThread.BeginDownloadFiles();

      return true;
    }

    public void AbortAll()
    {
      _currentDownloadThread?.Abort();
      if (DownloadThreads != null)
      {
        foreach (var downloadThread in DownloadThreads)
        {
          downloadThread.Abort();
        }
        // Cleared so a later StartDownload returns false.
        DownloadThreads.Clear();
      }
    }

    /// <summary>
    /// 当前下载数
    /// </summary>
    /// <returns></returns>
    public long CurrentDownLoadLen()
    {
      long downLen = 0;
      if (this.downloaded != null)
      {
        foreach (var len in this.downloaded)
        {
          // Summed in a long so that totals past int.MaxValue do not wrap; for example, two
          // 2,000,000,000-byte files give 4,000,000,000.
          downLen += len;
        }
      }
      return downLen;
    }

    /// <summary>
    /// 需要下载的长度
    /// </summary>
    /// <returns></returns>
    public long TotalDownloadLength()
    {
      if (downloadLength == null)
      {
        return 0;
      }
      long downLen = 0;
      foreach (var len in downloadLength)
      {
        downLen += len;
      }
      return downLen;
    }

    /// <summary>
    /// 结束时间
    /// </summary>
    [JsonIgnore]
    public DateTime FinishTime => DateTime.FromFileTime(finishTime);

    /// <summary>
    /// 开始时间
    /// </summary>
    [JsonIgnore]
    public DateTime StartTime => DateTime.FromFileTime(startDownloadTime);

  }
}
