/*
 * Persists each download's state as a JSON file named by its identifier in
 * RecordDownloadDirectoryPath. Init must run before the other methods, since it sets that path.
 * Init then loads every file, splits them into finished records and unfinished items, and hands
 * both lists to HttpDownloadBigFileManager.Instance. After the handoff it sets the unfinished list
 * to null. Save turns an item into a record, refreshes the finished list when the download is
 * complete, and writes the file; the lookups search the finished list in memory.
 */
namespace PriviZo.Network.ContentManager
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using UnityEngine;

  /// <summary>
  /// 记录下载信息,保存成json文件以备恢复下载.
  /// 读取：从存储路径目录扫描所有json文件
  /// 文件名存储 identifier
  /// </summary>
  public class RecordDownload
  {
    /// <summary>
    /// Finished records, searched by identifier for lookups; LoadAll replaces this list during
    /// Init.
    /// </summary>
    private static List<RecordDownloadInfo> _listDownloaded   = new List<RecordDownloadInfo>();
    /// <summary>
    /// Unfinished items found at load; set to null once Init has handed them to the manager.
    /// </summary>
    private static List<DownloadObjectItem> _listDontDownload = new List<DownloadObjectItem>();

    public static void Init(string recordDownloadDirectoryPath, string resourcesDirectoryPath)
    {
      // Both paths are set before loading because LoadAll reads RecordDownloadDirectoryPath.
      HttpDownloadBigFileManager.RecordDownloadDirectoryPath = recordDownloadDirectoryPath;
      HttpDownloadBigFileManager.ResourcesDirectoryPath = resourcesDirectoryPath;
      ThreadInit();
      HttpDownloadBigFileManager.Instance.InitLoad(_listDontDownload);
      HttpDownloadBigFileManager.Instance.InitDownloadFinishData(_listDownloaded);
      _listDontDownload = null;
    }

    private static void ThreadInit()
    {
      LoadAll(out _listDontDownload, out _listDownloaded);
    }

    #region Interface

    public static bool Save(DownloadObjectItem downloadItem)
    {
      if (downloadItem == null)
        return false;
      var recordInfo = ConverDownloadItemToInfo(downloadItem);
      // 如果完成了下载并且没有手动暂停，加到已下载资源中
      if (downloadItem.downloadStatus != DownloadStatus.Error && IsDownloadComplete(recordInfo))
      {
        var hasFound = false;
        for (var i = 0; i < _listDownloaded.Count; i++)
        {
          var item = _listDownloaded[i];
          if (item.identifier == recordInfo.identifier)
          {
            hasFound = true;
            // An existing record with the same identifier is dropped and the new one appended; the
            // break right after keeps the shifted indexes from mattering.
            _listDownloaded.Remove(_listDownloaded[i]);
            _listDownloaded.Add(recordInfo);
            break;
          }
        }

        if (!hasFound)
          _listDownloaded.Add(recordInfo);
      }

      // The JSON file is written whether or not the download is complete.
      return Save(recordInfo);
    }

    public static bool Save(RecordDownloadInfo recordInfo)
    {
      // The file name is the identifier plus .json, so identifier abc maps to abc.json and a later
      // save overwrites it.
      var filePath = Path.Combine(HttpDownloadBigFileManager.RecordDownloadDirectoryPath, JsonName(recordInfo));
      return RecordDownloadJson.WriteJson(filePath, recordInfo);
    }

    public static RecordDownloadInfo Load(string resumeDownloadJsonPath)
    {
      if (File.Exists(resumeDownloadJsonPath))
      {
        if (RecordDownloadJson.LoadJson(resumeDownloadJsonPath, out RecordDownloadInfo downloadInfo))
        {
          return downloadInfo;
        }
      }

      // Null when the file is missing or LoadJson fails.
      return null;
    }

    /// <summary>
    /// 加载已下载资源
    /// </summary>
    /// <returns></returns>
    public static RecordDownloadInfo GetRecordDownloadInfo(string identifier)
    {
      if (_listDownloaded != null)
      {
        // Linear search; the first record with a matching identifier wins.
        for (var i = 0; i < _listDownloaded.Count; i++)
        {
          var item = _listDownloaded[i];
          if (item.identifier == identifier)
            return item;
        }
      }

      return null;
    }

    // 将下载好的素材保存之后，可以额外添加其他素材路径
    public static void Additional(string identifier, string[] additionalPath)
    {
      if (!string.IsNullOrEmpty(identifier))
      {
        for (var i = 0; i < _listDownloaded.Count; i++)
        {
          var item = _listDownloaded[i];
          if (item.identifier == identifier)
          {
            // Changes the in-memory record and rewrites its JSON file; when no finished record
            // matches, nothing happens.
            item.additionalPath = additionalPath;
            Save(item);
            break;
          }
        }
      }
    }

    public static void DeleteResumeDownloadJson(DownloadObjectItem downloadItem)
    {
      if (downloadItem == null)
        return;
      // Uses the same identifier-based name as Save, so this removes the file Save writes for that
      // download.
      var filePath = Path.Combine(HttpDownloadBigFileManager.RecordDownloadDirectoryPath, JsonName(downloadItem));
      try
      {
        if (File.Exists(filePath))
        {
          File.Delete(filePath);
        }
      }
      catch (Exception e)
      {
        // Delete errors are logged, not rethrown.
        Debug.LogError(e);
      }
    }

    public static void RmoveFromDownload(DownloadObjectItem downloadItem)
    {
      // Removes every queued item with that identifier, not only the first.
      _listDontDownload?.RemoveAll(item => item.identifier == downloadItem.identifier);
    }
    #endregion

    public static bool IsDownloaded(string identifier)
    {
      if (string.IsNullOrEmpty(identifier))
        return false;

      for (var i = 0; i < _listDownloaded.Count; i++)
      {
        if (_listDownloaded[i].identifier == identifier)
        {
          // A record counts only if it passes both the length and progress check and the manager's
          // error check; the first match decides.
          return IsDownloadComplete(_listDownloaded[i]) && !HttpDownloadBigFileManager.IsDownloadError(_listDownloaded[i]);
        }
      }
      return false;
    }

    #region Common

    private static void LoadAll(out List<DownloadObjectItem> listDontDownload, out List<RecordDownloadInfo> listDownloaded)
    {
      listDontDownload = new List<DownloadObjectItem>();
      listDownloaded = new List<RecordDownloadInfo>();
      
      var    directory = HttpDownloadBigFileManager.RecordDownloadDirectoryPath;
      // The record directory must exist: GetFiles sits outside the try block, so its exception
      // leaves Init. Only top-level .json files are read.
      string[] files   = Directory.GetFiles(directory, "*.json");
      for (var i = 0; i < files.Length; ++i)
      {
        try
        {
          var recordInfo = Load(files[i]);
          if (recordInfo != null)
          {
            // Finished records go to the finished list; all others become items marked Error or
            // Pause for resuming.
            if (IsDownloadComplete(recordInfo))
            {
              listDownloaded.Add(recordInfo);
            }
            else
            {
              var dontDownLoadItem = ConverDownloadInfoToItem(recordInfo);
              if(HttpDownloadBigFileManager.IsDownloadError(recordInfo))
              {
                dontDownLoadItem.downloadStatus = DownloadStatus.Error;
              }
              else
              {
                dontDownLoadItem.downloadStatus = DownloadStatus.Pause;
              }
              listDontDownload.Add(dontDownLoadItem);
            }
          }
        }
        catch (Exception e)
        {
          // A bad file is logged with its position and path, and loading continues with the next
          // one.
          LogHelper.LogError(string.Format("{0},{1}", i, files[i]));
          LogHelper.LogError(e);
        }
      }
    }

    /// <summary>
    /// Example: downloadLength [100, 50], downloaded [100, 50] and totalProgress 1 give true, while
    /// downloaded [100, 40] gives false. A file with more bytes than expected still counts as done,
    /// and null arrays give false.
    /// </summary>
    private static bool IsDownloadComplete(RecordDownloadInfo recordInfo)
    {
      var isCompleted = false;
      if (recordInfo.downloadLength != null && recordInfo.downloaded != null)
      {
        // Empty arrays pass here with no loop steps, leaving the result to totalProgress.
        if (recordInfo.downloadLength.Length == recordInfo.downloaded.Length) // # 校验通过,
        {
          isCompleted = true;
          for (var i = 0; i < recordInfo.downloadLength.Length; i++)
          {
            if (recordInfo.downloadLength[i] > recordInfo.downloaded[i]) //长度有不匹
            {
              isCompleted = false; // 暂停
              break;
            }
          }
        }
        else
        {
          Debug.LogError("Resume Download：downloaded list length not equal downloadLength list.");
        }
      }

      //判断总体进度,比较精度取5位
      return isCompleted && Mathf.Approximately(recordInfo.totalProgress, 1f);
    }

    /// <summary>
    /// Both overloads build the same name, so an item and its record share one file.
    /// </summary>
    private static string JsonName(DownloadObjectItem downloadItem)
    {
      return string.Format("{0}.json", downloadItem.identifier);
    }

    private static string JsonName(RecordDownloadInfo recordInfo)
    {
      return string.Format("{0}.json", recordInfo.identifier);
    }

    /// <summary>
    /// uniqueId, downloadStatus, startDownloadTime, customParam and progress are not carried over,
    /// and null lists leave their arrays null. The new record has no additionalPath, so saving it
    /// replaces a file that Additional had written with paths.
    /// </summary>
    public static RecordDownloadInfo ConverDownloadItemToInfo(DownloadObjectItem downloadItem)
    {
      var downloadInfo    = new RecordDownloadInfo();
      downloadInfo.identifier  = downloadItem.identifier;
      downloadInfo.itemName    = downloadItem.itemName;
      downloadInfo.tip = downloadItem.tip;
      downloadInfo.downloadPriority = downloadItem.downloadPriority;
      downloadInfo.totalProgress   = downloadItem.totalProgress;
      if (downloadItem.url != null)
      {
        downloadInfo.url = downloadItem.url.ToArray();
      }
      if (downloadItem.downloaded != null)
      {
        downloadInfo.downloaded = downloadItem.downloaded.ToArray();
      }
      if (downloadItem.downloadLength != null)
      {
        downloadInfo.downloadLength = downloadItem.downloadLength.ToArray();
      }
      if (downloadItem.fileSavePath != null)
      {
        downloadInfo.savePath = downloadItem.fileSavePath.ToArray();
      }
      downloadInfo.coverUrl = downloadItem.coverUrl;
      downloadInfo.finishTime = downloadItem.finishTime;

      downloadInfo.subCategory = downloadItem.subCategory;
      downloadInfo.TitleName = downloadItem.TitleName;
      downloadInfo.formatType = downloadItem.formatType;
      downloadInfo.lastTotalLength = downloadItem.lastTotalLength;
      downloadInfo.lastUpdateDateTime = downloadItem.lastUpdateDateTime;
      downloadInfo.ignoreDownloaded = downloadItem.ignoreDownloaded;
      return downloadInfo;
    }

    /// <summary>
    /// totalProgress is not read from the record but rebuilt below from the per-file counts.
    /// </summary>
    public static DownloadObjectItem ConverDownloadInfoToItem(RecordDownloadInfo downloadInfo)
    {
      var downloadItem    = new DownloadObjectItem();
      downloadItem.identifier  = downloadInfo.identifier;
      downloadItem.itemName    = downloadInfo.itemName;
      downloadItem.tip = downloadInfo.tip;
      downloadItem.downloadPriority = downloadInfo.downloadPriority;
      if (downloadInfo.url != null)
      {
        downloadItem.url = new List<string>(downloadInfo.url);
      }
      if (downloadInfo.downloaded != null)
      {
        downloadItem.downloaded = new List<int>(downloadInfo.downloaded);
      }
      if (downloadInfo.downloadLength != null)
      {
        downloadItem.downloadLength = new List<int>(downloadInfo.downloadLength);
      }
      if (downloadInfo.savePath != null)
      {
        downloadItem.fileSavePath = new List<string>(downloadInfo.savePath);
      }

      if (downloadInfo.downloadLength != null)
      {
        downloadItem.progress      = new List<float>(downloadItem.downloadLength.Count);
        downloadItem.totalProgress = 0;
        for (var i = 0; i < downloadItem.downloadLength.Count; i++)
        {
          var downLen = downloadItem.downloadLength[i];
          // Files with zero or negative expected length count as 0 progress, avoiding a division
          // by zero.
          if (downLen <= 0)
          {
            downloadItem.progress.Add(0);
          }
          else
          {
            // Example: downloadLength [200, 0] and downloaded [50, 0] give progress [0.25, 0] and
            // totalProgress 0.25 / 2 = 0.125. downloaded must be at least as long as
            // downloadLength here.
            var progress = downloadItem.downloaded[i] / (float) downLen;
            downloadItem.totalProgress += progress;
            downloadItem.progress.Add(progress);
          }
        }

        // Skips the averaging for an empty list; a null downloadLength leaves progress null and
        // totalProgress at its default 0.
        if (downloadItem.downloadLength.Count > 0)
        {
          downloadItem.totalProgress /= downloadItem.downloadLength.Count;
        }
      }
      downloadItem.coverUrl = downloadInfo.coverUrl;
      downloadItem.finishTime = downloadInfo.finishTime;

      downloadItem.subCategory = downloadInfo.subCategory;
      downloadItem.TitleName = downloadInfo.TitleName;
      downloadItem.formatType = downloadInfo.formatType;
      downloadItem.lastTotalLength = downloadInfo.lastTotalLength;
      downloadItem.lastUpdateDateTime = downloadInfo.lastUpdateDateTime;
      downloadItem.ignoreDownloaded = downloadInfo.ignoreDownloaded;

      return downloadItem;
    }

    #endregion
  }
}
