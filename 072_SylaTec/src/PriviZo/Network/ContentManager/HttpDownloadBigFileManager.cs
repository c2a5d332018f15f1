/*
 * Runs a singleton download manager in which each DownloadObjectItem groups one or more URLs with
 * parallel per-part lists of save paths, byte counts and progress. Each item sits in either the
 * downloading or the downloaded dictionary, keyed by an id from GetUniqueId. LoadObjects creates
 * or extends items. Pausing or resuming single items, restarting, and removing downloading items
 * then call DownloadWaitingObject, which starts waiting items by priority up to
 * MAX_SAME_TIME_DOWNLOAD_OBJECT_COUNT. CreateRequest hands each item OnDownloadObjectProgress and
 * OnDownloadObjectComplete as callbacks; once every part reaches full progress and the file sizes
 * check out, the .temp files are renamed, the item moves to the downloaded dictionary and
 * listeners are told through the UnityEvents and UnityActions. CDownloadBigFile streams one URL
 * into a file with BestHTTP and resumes with a Range header when earlier bytes exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using BestHTTP;
using UnityEngine.Events;

namespace PriviZo.Network.ContentManager
{
    /// <summary>
    /// 大文件下载（常用于较大的资源）
    /// </summary>
    public class HttpDownloadBigFileManager
    {
        private static HttpDownloadBigFileManager _instance = null;

        /// <summary>
        /// Created lazily with double-checked locking on locker, so concurrent first reads share
        /// one instance; the constructor is private, so this property is the only way to get the
        /// manager.
        /// </summary>
        public static HttpDownloadBigFileManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new HttpDownloadBigFileManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Listener events for status changes, newly added items, progress and completion; the
        /// setters swap the whole event object, so listeners added to the old object no longer
        /// fire.
        /// </summary>
        private DownloadObjectEvent _onObjectStatusChangeEvent = new DownloadObjectEvent();
        private DownloadObjectEvent _onNewDownloadObjectEvent = new DownloadObjectEvent();
        private DownloadProgressEvent _onProgressChangeEvent = new DownloadProgressEvent();
        private DownloadCompleteEvent _onDownloadCompleteEvent = new DownloadCompleteEvent();

        /// <summary>
        /// Holds unfinished items keyed by uniqueId; an item moves to _dicDownloaded only after a
        /// successful OnDownloadObjectComplete, and moves back through
        /// RestartDownloadedToDownLoading.
        /// </summary>
        private Dictionary<int, DownloadObjectItem> _dicDownloading = new Dictionary<int, DownloadObjectItem>();
        private Dictionary<int, DownloadObjectItem> _dicDownloaded = new Dictionary<int, DownloadObjectItem>();

        /// <summary>
        /// Returns a fresh list of the values, so callers, and loops here such as UnPauseAll, can
        /// change the dictionary while they walk the list.
        /// </summary>
        public List<DownloadObjectItem> DownloadingList
        {
            get { return new List<DownloadObjectItem>(_dicDownloading.Values); }
        }

        public List<DownloadObjectItem> DownloadedList
        {
            get { return new List<DownloadObjectItem>(_dicDownloaded.Values); }
        }

        public DownloadObjectEvent OnObjectStatusChangeEvent
        {
            set { _onObjectStatusChangeEvent = value; }
            get { return _onObjectStatusChangeEvent; }
        }

        public DownloadObjectEvent OnNewDownloadObjectEvent
        {
            set { _onNewDownloadObjectEvent = value; }
            get { return _onNewDownloadObjectEvent; }
        }

        public DownloadProgressEvent OnProgressChangeEvent
        {
            set { _onProgressChangeEvent = value; }
            get { return _onProgressChangeEvent; }
        }

        public DownloadCompleteEvent OnDownloadCompleteEvent
        {
            set { _onDownloadCompleteEvent = value; }
            get { return _onDownloadCompleteEvent; }
        }

        /// <summary>
        /// RegisterDownLoadNumEvent gets true on each completion and false on each error;
        /// SetDownloadStateEvent gets true when a request is created or a restart or resume-all
        /// runs, and false whenever the downloading dictionary is left empty.
        /// </summary>
        public UnityAction<bool> RegisterDownLoadNumEvent;
        public UnityAction<bool> SetDownloadStateEvent;

        static object locker = new object();

        private const string TEMP_EXTENSION_NAME = ".temp";

        /// <summary>
        /// This cap covers Low, Normal and High items together, and Super items are never counted;
        /// because it is a mutable static, a new value takes effect on the next
        /// DownloadWaitingObject pass.
        /// </summary>
        public static int MAX_SAME_TIME_DOWNLOAD_OBJECT_COUNT = 5;

        internal static string ResourcesDirectoryPath;
        internal static string RecordDownloadDirectoryPath;

        private HttpDownloadBigFileManager()
        {
        }

        /// <summary>
        /// On finalization, every active item is paused and its request aborted, and each entry
        /// still in the downloading dictionary is handed to RecordDownload.Save.
        /// </summary>
        ~HttpDownloadBigFileManager()
        {
            PauseAll();
            ///单机离线保存
            for (int i = 0; i < _dicDownloading.Count; i++)
            {
                RecordDownload.Save(_dicDownloading.ElementAt(i).Value);
            }
        }

        /// <summary>
        /// Replaces the downloading dictionary with the given items, giving each a fresh uniqueId
        /// and a start time of now; a null list leaves the dictionary as it was. It starts no
        /// request, so the items keep whatever status they carry until some later call runs
        /// DownloadWaitingObject.
        /// </summary>
        public void InitLoad(List<DownloadObjectItem> listDownloading)
        {
            if (listDownloading != null)
            {
                _dicDownloading.Clear();
                for (int i = 0; i < listDownloading.Count; i++)
                {
                    var item = listDownloading[i];
                    ///setting uniqueId，
                    item.uniqueId = GetUniqueId();
                    item.startDownloadTime = System.DateTime.Now.ToFileTime();
                    _dicDownloading[item.uniqueId] = item;
                }
            }
        }

        /// <summary>
        /// Scans the dictionary linearly and returns the first item whose identifier matches, or
        /// null when none does.
        /// </summary>
        public DownloadObjectItem GetDownloadingInfo(string identifier)
        {
            foreach (KeyValuePair<int, DownloadObjectItem> kv in _dicDownloading)
            {
                if (kv.Value.identifier == identifier)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// 是否下载
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool IsDownloaded(string identifier)
        {
            // This asks RecordDownload rather than _dicDownloaded, so the answer follows the
            // recorded state and not this manager's in-memory dictionaries.
            return RecordDownload.IsDownloaded(identifier);
        }

        /// <summary>
        /// 是否正在下载
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool IsDownloading(string identifier)
        {
            return GetDownloadingInfo(identifier) != null;
        }

        /// <summary>
        /// Returns false both for unknown identifiers and for known items in any status other than
        /// Pause.
        /// </summary>
        public bool IsPause(string identifier)
        {
            DownloadObjectItem downloadObjectItem = GetDownloadingInfo(identifier);
            return downloadObjectItem != null && downloadObjectItem.downloadStatus == DownloadStatus.Pause;
        }


        /// <summary>
        /// 本地已下完的
        /// </summary>
        /// <param name="downloadeds"></param>
        public void InitDownloadFinishData(List<RecordDownloadInfo> downloadeds)
        {
            // Rebuilds the finished-download dictionary from the stored records, giving each
            // converted item a new uniqueId; a null list keeps the current entries.
            if (downloadeds != null)
            {
                _dicDownloaded.Clear();
                for (int i = 0; i < downloadeds.Count; i++)
                {
                    DownloadObjectItem item = RecordDownload.ConverDownloadInfoToItem(downloadeds[i]);
                    ///setting uniqueId，
                    item.uniqueId = GetUniqueId();
                    item.startDownloadTime = System.DateTime.Now.ToFileTime();
                    LogHelper.Log(string.Format(" PPT Dwonloaded InitDownloadFinishData: {0}, size:{1} ", item.uniqueId, _dicDownloaded.Count), LogHelper.LogType.Info);
                    _dicDownloaded[item.uniqueId] = item;
                }
            }
        }


        public DownloadObjectItem GetDownloadedInfo(string identifier)
        {
            foreach (KeyValuePair<int, DownloadObjectItem> kv in _dicDownloaded)
            {
                if (kv.Value.identifier == identifier)
                {
                    return kv.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// For each URL/save-path pair, the method reuses an item that already has that identifier
        /// and URL, or extends an item with the same identifier that lacks this URL, or creates a
        /// new item. fileSavePaths must be at least as long as urls, because both are indexed by i.
        /// An empty url list returns null and triggers nothing. The returned item is the one
        /// touched by the last pair.
        /// </summary>
        public DownloadObjectItem LoadObjects(string titleName, string itemName, string identifier, List<string> urls, List<string> fileSavePaths, DownloadPriority priority, string coverUrl, string subCategory, string formatType, object customParam, string tip, bool ignoreDownloaded)
        {
            DownloadObjectItem result = null;
            bool isHasOldItem = false;
            for (int i = 0; i < urls.Count; i++)
            {
                string url = urls[i];
                string fileSavePath = fileSavePaths[i];
                // Every part is written under a temporary name, so "a.pdf" becomes "a.pdf.temp",
                // while a path that already ends in .temp is kept as it is.
                if (!fileSavePath.EndsWith(TEMP_EXTENSION_NAME))
                {
                    fileSavePath += TEMP_EXTENSION_NAME;
                }
                // A pair that is already queued is not added again; a failed item is restarted, a
                // paused one is resumed, and items in other states are left alone.
                result = GetSameURLAndIDDownloadObject(url, identifier);
                if (result != null)
                {
                    if (result.downloadStatus == DownloadStatus.Error)
                    {
                        RestartObject(result);
                    }
                    else if (result.downloadStatus == DownloadStatus.Pause)
                    {
                        UnPauseObject(result);
                    }
                    // Once any pair matched an existing item, the scheduling pass and the
                    // new-object event after the loop are skipped for the whole call.
                    isHasOldItem = true;
                    continue;
                }

                try
                {
                    // A brand-new part must start from an empty file rather than from leftover
                    // bytes of an earlier attempt; a failed delete is logged and loading
                    // continues.
                    if (File.Exists(fileSavePath))
                    {
                        File.Delete(fileSavePath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                // Parts that share an identifier are grouped into one item, so several URLs of the
                // same resource are tracked and completed together.
                result = GetSameIdDownloadObject(_dicDownloading, url, identifier);

                if (result == null)
                {
                    // Index i in url, progress, downloaded, downloadLength and fileSavePath always
                    // describes the same part, so all five lists start with one entry each.
                    result = new DownloadObjectItem();
                    result.url = new List<string>();
                    result.progress = new List<float>();
                    result.downloaded = new List<int>();
                    result.downloadLength = new List<int>();
                    result.fileSavePath = new List<string>();

                    result.url.Add(url);
                    result.progress.Add(0);
                    result.downloaded.Add(0);
                    result.downloadLength.Add(0);
                    result.fileSavePath.Add(fileSavePath);
                    result.uniqueId = GetUniqueId();
                    result.identifier = identifier;
                    result.itemName = itemName;
                    result.tip = tip;
                    result.customParam = customParam;
                    result.downloadPriority = priority;
                    result.downloadStatus = DownloadStatus.Wait;
                    result.startDownloadTime = System.DateTime.Now.ToFileTime();
                    result.coverUrl = coverUrl;
                    result.subCategory = subCategory;
                    result.TitleName = titleName;
                    result.formatType = formatType;
                    result.lastTotalLength = 0;
                    result.lastUpdateDateTime = System.DateTime.Now.ToFileTime();
                    result.ignoreDownloaded = ignoreDownloaded;

                    // The item is registered under its new id and passed to RecordDownload.Save
                    // before any request exists.
                    _dicDownloading[result.uniqueId] = result;

                    RecordDownload.Save(result);
                }
                else
                {
                    // The new part is appended to all five parallel lists at once so that their
                    // indices stay aligned.
                    result.url.Add(url);
                    result.progress.Add(0);
                    result.downloaded.Add(0);
                    result.downloadLength.Add(0);
                    result.fileSavePath.Add(fileSavePath);
                }
            }

            if (result != null && !isHasOldItem)
            {
                // An item that is already downloading gets its request aborted and recreated, so
                // the new part is picked up.
                if (result.downloadStatus == DownloadStatus.Downloading)
                {
                    AbortRequest(result);
                    CreateRequest(result);
                }

                DownloadWaitingObject();

                _onNewDownloadObjectEvent.Invoke(result);
            }

            return result;
        }

        /// <summary>
        /// Items in Pause or Error status are skipped. Every other item, including waiting ones, is
        /// set to Pause, its request is aborted and listeners are told. Nothing is rescheduled
        /// afterwards, so no slot is refilled.
        /// </summary>
        public void PauseAll()
        {
            for (int i = 0; i < _dicDownloading.Count; i++)
            {
                DownloadObjectItem item = _dicDownloading.ElementAt(i).Value;
                if (item.downloadStatus == DownloadStatus.Pause || item.downloadStatus == DownloadStatus.Error)
                {
                    continue;
                }
                item.downloadStatus = DownloadStatus.Pause;
                AbortRequest(item);
                OnObjectStatusChange(item);
            }
        }

        /// <summary>
        /// All Download status in the task
        /// </summary>
        public void UnPauseAll()
        {
            List<DownloadObjectItem> items = DownloadingList;
            // The items are sorted by start time, oldest first. DownloadWaitingObject runs after
            // each item is set to Wait, so the oldest items claim free slots first.
            items.Sort((x, y) => x.startDownloadTime.CompareTo(y.startDownloadTime));
            while (items.Count > 0)
            {
                DownloadObjectItem item = items[0];
                // A failed item has its progress zeroed and its files deleted, so it starts over
                // instead of resuming from bytes that may be bad.
                if (item.downloadStatus == DownloadStatus.Error)
                {
                    ResetDownloadProgressData(item);
                }
                item.downloadStatus = DownloadStatus.Wait;
                items.RemoveAt(0);
                OnObjectStatusChange(item);
                DownloadWaitingObject();
            }
            if (SetDownloadStateEvent != null)
            {
                SetDownloadStateEvent.Invoke(true);
            }
        }

        /// <summary>
        /// Only Downloading or Wait items are paused, and only a running request needs aborting.
        /// The following scheduling pass can give the freed slot to another waiting item.
        /// </summary>
        public void PauseObject(DownloadObjectItem item)
        {
            if (item != null && item.downloadStatus != DownloadStatus.Complete)
            {
                if (item.downloadStatus == DownloadStatus.Downloading || item.downloadStatus == DownloadStatus.Wait)
                {
                    Debug.Log(String.Format("Pause Download: item's name is {0}, url is [{1}]", item.itemName, item.url[0]));
                    if (item.downloadStatus == DownloadStatus.Downloading)
                    {
                        AbortRequest(item);
                    }

                    item.downloadStatus = DownloadStatus.Pause;
                    OnObjectStatusChange(item);

                    DownloadWaitingObject();
                }
            }
        }

        /// <summary>
        /// A resumed item goes to Wait rather than Downloading, so DownloadWaitingObject decides by
        /// priority and by the cap whether it starts now.
        /// </summary>
        public void UnPauseObject(DownloadObjectItem item)
        {
            if (item != null && item.downloadStatus == DownloadStatus.Pause)
            {
                Debug.Log(String.Format("UnPause Download: item's name is {0}, url is [{1}]", item.itemName, item.url[0]));
                item.downloadStatus = DownloadStatus.Wait;
                OnObjectStatusChange(item);

                DownloadWaitingObject();
            }
        }

        /// <summary>
        /// Only the first item whose identifier matches is resumed.
        /// </summary>
        public void UnPauseObject(string identifier)
        {
            foreach (KeyValuePair<int, DownloadObjectItem> kv in _dicDownloading)
            {
                if (kv.Value.identifier == identifier)
                {
                    UnPauseObject(kv.Value);
                    break;
                }
            }
        }

        /// <summary>
        /// 将已下载完的重新设置为下载中  此时首个参数 identifier 依然是已下载的  需要移除
        /// 后续则可以通过 identifier 查询到
        /// </summary>
        /// <param name="item"></param>
        public void RestartDownloadedToDownLoading(DownloadObjectItem item)
        {
            // The Error status lets RestartObject, or the restart branch in LoadObjects, accept
            // the item later; this method resets progress and deletes files but does not schedule
            // the item.
            item.downloadStatus = DownloadStatus.Error;
            _dicDownloaded.Remove(item.uniqueId);
            _dicDownloading[item.uniqueId] = item;
            ResetDownloadProgressData(item);
            OnObjectStatusChange(item);
        }

        /// <summary>
        /// Only items in Error or Remove status are reset and requeued as Wait, yet
        /// SetDownloadStateEvent(true) fires even when the item was not restarted.
        /// </summary>
        public void RestartObject(DownloadObjectItem item)
        {
            if (item != null && (item.downloadStatus == DownloadStatus.Error || item.downloadStatus == DownloadStatus.Remove))
            {
                Debug.Log(String.Format("Restart Download: item's name is {0}, url is [{1}]", item.itemName, item.url[0]));
                ResetDownloadProgressData(item);
                item.downloadStatus = DownloadStatus.Wait;
                OnObjectStatusChange(item);

                DownloadWaitingObject();
            }
            if (SetDownloadStateEvent != null)
            {
                SetDownloadStateEvent.Invoke(true);
            }
        }

        /// <summary>
        /// Aborts the item's request, deletes its part files or only its resume record, drops it
        /// from whichever dictionary its status selects, and marks it Remove.
        /// </summary>
        private void RemoveObject(DownloadObjectItem item, bool inCludeFile)
        {
            if (item != null)
            {
                Debug.Log(String.Format("Remove Download: item's name is {0}, url is [{1}]", item.itemName, item.url[0]));
                AbortRequest(item);
                // Unfinished items always lose their files. A completed item keeps its files
                // unless inCludeFile is true; for example, a completed item with inCludeFile false
                // only has its resume record deleted.
                if (item.downloadStatus != DownloadStatus.Complete || inCludeFile)
                {
                    DeleteOldFile(item);
                }
                else
                {
                    RecordDownload.DeleteResumeDownloadJson(item);
                }

                RemoveObjectItem(item);
                RecordDownload.RmoveFromDownload(item);
                item.downloadStatus = DownloadStatus.Remove;
                OnObjectStatusChange(item);
            }
            if (DownloadingList.Count == 0)
            {
                if (SetDownloadStateEvent != null)
                {
                    SetDownloadStateEvent.Invoke(false);
                }
            }
        }

        public void RemoveDownloadingObject(DownloadObjectItem item)
        {
            if (IsDownloading(item.identifier))
            {
                // The key of the first entry with the same identifier is removed as well as the
                // item's own uniqueId, which RemoveObject drops, so both entries leave the
                // dictionary.
                int removeData = 0;
                foreach (KeyValuePair<int, DownloadObjectItem> kv in _dicDownloading)
                {
                    if (kv.Value.identifier == item.identifier)
                    {
                        removeData = kv.Key;
                        break;
                    }
                }

                RemoveObject(item, false);
                _dicDownloading.Remove(removeData);

                DownloadWaitingObject();
            }
            if (DownloadingList.Count == 0)
            {
                if (SetDownloadStateEvent != null)
                {
                    SetDownloadStateEvent.Invoke(false);
                }
            }
        }

        public void RemoveAllDownloadingObject()
        {
            PauseAll();

            List<DownloadObjectItem> items = new List<DownloadObjectItem>(_dicDownloading.Values);
            while (items.Count > 0)
            {
                DownloadObjectItem item = items[0];
                items.RemoveAt(0);

                RemoveObject(item, false);

                DownloadWaitingObject();
            }
            if (DownloadingList.Count == 0)
            {
                if (SetDownloadStateEvent != null)
                {
                    SetDownloadStateEvent.Invoke(false);
                }
            }
        }

        /// <summary>
        /// This acts only when RecordDownload reports the identifier as downloaded; otherwise the
        /// call does nothing.
        /// </summary>
        public void RemoveDwonloadedObject(DownloadObjectItem item, bool inCludeFile = false)
        {
            if (IsDownloaded(item.identifier))
            {
                int removeData = 0;
                foreach (KeyValuePair<int, DownloadObjectItem> kv in _dicDownloading)
                {
                    if (kv.Value.identifier == item.identifier)
                    {
                        removeData = kv.Key;
                        break;
                    }
                }
                // GetUniqueId never returns 0, so a key of 0 means no match was found, and the
                // item's own uniqueId is used as the key to drop.
                if (removeData == 0)
                {
                    removeData = item.uniqueId;
                    LogHelper.Log(string.Format(" PPT Dwonloaded Module uniqueId: {0}, size:{1} ", removeData, _dicDownloaded.Count), LogHelper.LogType.Info);
                }

                _dicDownloaded.Remove(removeData);

                RemoveObject(item, inCludeFile);
            }
        }

        /// <summary>
        /// Every finished item is removed through RemoveObject, honouring inCludeFile, and the
        /// dictionary is then cleared; nothing is rescheduled because finished items hold no slots.
        /// </summary>
        public void RemoveAllDownloadedObject(bool inCludeFile = false)
        {
            List<DownloadObjectItem> items = new List<DownloadObjectItem>(_dicDownloaded.Values);
            while (items.Count > 0)
            {
                DownloadObjectItem item = items[0];
                items.RemoveAt(0);

                RemoveObject(item, inCludeFile);
            }
            _dicDownloaded.Clear();
        }

        /// <summary>
        /// Returns true when the recorded byte count of any part disagrees with the file on disk.
        /// This is how a resumed download detects a truncated or foreign file.
        /// </summary>
        public static bool IsDownloadError(DownloadObjectItem downloadItem)
        {
            bool isError = false;
            // Counts can only be paired with paths when both lists have the same length; when they
            // don't, the mismatch is logged and false is returned.
            if (downloadItem.downloaded.Count == downloadItem.fileSavePath.Count) //是新版的缓存格式  多路径 多速率
            {
                for (int i = 0; i < downloadItem.downloaded.Count; i++)
                {
                    int downloadSize = downloadItem.downloaded[i];
                    if (File.Exists(downloadItem.fileSavePath[i]))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(downloadItem.fileSavePath[i]);
                            // For example, 2048 bytes recorded against a 2000-byte file marks the
                            // item as in error and stops the check.
                            if (!(downloadSize == fi.Length)) //有一个数据不对  那么重置下载
                            {
                                isError = true;
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                            isError = true;
                            break;
                        }
                    }
                    else if (downloadSize > 0) //只要有记录  那么文件必须存在
                    {
                        // A part with no file and 0 recorded bytes is fine, because it has not
                        // started yet; recorded bytes without a file count as an error, and the
                        // loop goes on without breaking.
                        isError = true;
                    }
                }
            }
            else
            {
                Debug.LogError("Resume Download：downloaded list length not equal fileSavePath list.");
            }

            return isError;
        }


        /// <summary>
        /// Applies the same size check to a stored record. When either array is null, the record is
        /// treated as valid, because no sizes can be compared.
        /// </summary>
        public static bool IsDownloadError(RecordDownloadInfo recordInfo)
        {
            bool isError = false;
            //Ts Format not know size, Not check
            if (recordInfo.downloaded == null || recordInfo.savePath == null)
                return isError;

            if (recordInfo.downloaded.Length == recordInfo.savePath.Length) //是新版的缓存格式  多路径 多速率
            {
                for (int i = 0; i < recordInfo.downloaded.Length; i++)
                {
                    int downloadSize = recordInfo.downloaded[i];
                    if (File.Exists(recordInfo.savePath[i]))
                    {
                        try
                        {
                            FileInfo fi = new FileInfo(recordInfo.savePath[i]);
                            if (!(downloadSize == fi.Length)) //有一个数据不对  那么重置下载
                            {
                                isError = true;
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                            isError = true;
                            break;
                        }
                    }
                    else if (downloadSize > 0) //只要有记录  那么文件必须存在
                    {
                        isError = true;
                    }
                }

                // Only when every part matches, each extra path must also exist, either as a
                // directory or as a file.
                if (!isError && recordInfo.additionalPath != null)
                    for (int i = 0; i < recordInfo.additionalPath.Length; i++)
                    {
                        isError = !Directory.Exists(recordInfo.additionalPath[i]) && !File.Exists(recordInfo.additionalPath[i]);
                        if (isError)
                            break;
                    }
            }
            else
            {
                Debug.LogError("Resume Download：downloaded list length not equal fileSavePath list.");
            }
            return isError;
        }

        private static int m_uniqueId = 0;

        /// <summary>
        /// The counter wraps from Int32.MaxValue back to 0 before it is incremented, so ids run
        /// from 1 to Int32.MaxValue and 0 is never returned. The counter is static, so ids are
        /// unique across both dictionaries.
        /// </summary>
        private static int GetUniqueId()
        {
            if (m_uniqueId == Int32.MaxValue)
            {
                m_uniqueId = 0;
            }
            return ++m_uniqueId;
        }

        /// <summary>
        /// Progress callback for one part. It stores the byte count, locks in the part's total
        /// length, and flags an error when the length changes or the request failed or timed out.
        /// It then recomputes the item's progress, notifies listeners, and checks the files on
        /// disk.
        /// </summary>
        private void OnDownloadObjectProgress(int uniqueId, int index, int download, int length, HTTPRequestStates states)
        {
            DownloadObjectItem item;
            if (_dicDownloading.TryGetValue(uniqueId, out item))
            {
                //有可能是原objct重复下载 故有非法索引值
                if (index < 0)
                    return;

                item.downloaded[index] = download;
                DownloadStatus downloadStatus = item.downloadStatus;
                //Http podcast.Resource 如果存在数据量== 0 的情况
                if (length > 0)
                {
                    // The first positive length is kept. A later different value, such as 1000 and
                    // then 1200, means the resource changed mid-download, so the item is treated
                    // as failed.
                    if (item.downloadLength[index] > 0 && item.downloadLength[index] != length)//podcast Resource 存在
                    {
                        downloadStatus = DownloadStatus.Error;
                    }
                    else
                    {
                        item.downloadLength[index] = length;
                    }
                }
                if (states == HTTPRequestStates.ConnectionTimedOut || states == HTTPRequestStates.TimedOut
                    || states == HTTPRequestStates.Error)
                {
                    downloadStatus = DownloadStatus.Error;
                }

                // For example, 250 of 1000 bytes gives 0.25; while no length is known the part
                // reports 0.
                float progress = 0;
                if (length > 0)
                {
                    progress = ((float)download / (float)length);
                }
                item.progress[index] = progress;

                if (_onProgressChangeEvent != null)
                {
                    // The total is the plain average over parts, so parts at 1.0 and 0.5 give
                    // 0.75, whatever the sizes of the parts.
                    float totolProgress = 0;
                    for (int i = 0; i < item.progress.Count; i++)
                    {
                        totolProgress += item.progress[i];
                    }
                    item.totalProgress = totolProgress / item.progress.Count;
                    _onProgressChangeEvent.Invoke(item.identifier, item);
                }

                if (downloadStatus == DownloadStatus.Error)
                {
                    OnObjectError(item);
                }
                ///测试下每一个进度回调的进度值是否正确
                TimingTesting(item);
            }
        }

        //进度条中 对索引进行检测
        private void OnDownloadObjectComplete(int uniqueId, int index)
        {
            // Marks one part as finished. The item completes only when all of its parts have
            // finished and the sizes on disk check out. A scheduling pass runs afterwards in every
            // case, including for unknown ids.
            DownloadObjectItem item;
            if (_dicDownloading.TryGetValue(uniqueId, out item))
            {
                //有可能是原objct重复下载 故有非法索引值
                if (index >= 0)
                {
                    item.progress[index] = 1;

                    float progressSum = 0;
                    for (int i = 0; i < item.progress.Count; i++)
                    {
                        progressSum += item.progress[i];
                    }


                    // For example, three parts each at 1 sum to 3.0; Approximately absorbs float
                    // rounding. TimingTesting returning true has already moved the item to Error.
                    if (UnityEngine.Mathf.Approximately(progressSum, item.progress.Count) && !TimingTesting(item))
                    {
                        bool isSuccess = false;
                        try
                        {
                            for (int i = 0; i < item.fileSavePath.Count; i++)
                            {
                                if (item.fileSavePath[i].EndsWith(TEMP_EXTENSION_NAME))
                                {
                                    // Strips the suffix, so "a.pdf.temp" becomes "a.pdf"; any
                                    // existing final file is deleted first, so File.Move does not
                                    // fail on an existing target.
                                    string correctFileName = item.fileSavePath[i].Substring(0, item.fileSavePath[i].Length - TEMP_EXTENSION_NAME.Length);

                                    if (File.Exists(correctFileName))
                                    {
                                        File.Delete(correctFileName);
                                    }

                                    if (File.Exists(item.fileSavePath[i]))
                                    {
                                        File.Move(item.fileSavePath[i], correctFileName);
                                        item.fileSavePath[i] = correctFileName;
                                    }
                                }
                            }

                            item.finishTime = System.DateTime.Now.ToFileTime();

                            RecordDownload.Save(item);
                            isSuccess = true;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }

                        // Any failure while renaming or saving sends the item to Error instead of
                        // Complete, and it stays in the downloading dictionary.
                        if (isSuccess)
                        {
                            item.downloadStatus = DownloadStatus.Complete;

                            // The item keeps its uniqueId as it moves between dictionaries, and
                            // the complete event carries the final paths without the suffix.
                            _dicDownloading.Remove(uniqueId);
                            _dicDownloaded[uniqueId] = item;
                            Debug.Log(String.Format("Download Complete: item's name is {0}, url is [{1}]", item.itemName, item.url[0]));
                            OnObjectStatusChange(item);

                            if (_onDownloadCompleteEvent != null)
                            {
                                _onDownloadCompleteEvent.Invoke(item.identifier, item.fileSavePath);
                            }
                        }
                        else
                        {
                            OnObjectError(item);
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("Downloading List without the download task, but the task excuted. UniqueId Id：" + uniqueId);
            }

            DownloadWaitingObject();
        }

        /// <summary>
        /// Every status change goes through here. Reaching Complete also counts the item through
        /// RegisterDownLoadNumEvent, and an empty downloading dictionary sends
        /// SetDownloadStateEvent(false).
        /// </summary>
        private void OnObjectStatusChange(DownloadObjectItem item)
        {
            _onObjectStatusChangeEvent.Invoke(item);
            if (item.downloadStatus == DownloadStatus.Complete)
            {
                if (RegisterDownLoadNumEvent != null)
                {
                    RegisterDownLoadNumEvent.Invoke(true);
                }
            }
            if (DownloadingList.Count == 0)
            {
                if (SetDownloadStateEvent != null)
                {
                    SetDownloadStateEvent.Invoke(false);
                }
            }
        }

        /// <summary>
        /// Aborts the item's request and marks it Error before rescheduling, so the scheduler no
        /// longer counts it and another waiting item can take its slot.
        /// </summary>
        private void OnObjectError(DownloadObjectItem item)
        {
            AbortRequest(item);

            item.downloadStatus = DownloadStatus.Error;
            OnObjectStatusChange(item);

            DownloadWaitingObject();

            if (RegisterDownLoadNumEvent != null)
            {
                RegisterDownLoadNumEvent.Invoke(false);
            }
        }

        private void AbortRequest(DownloadObjectItem item)
        {
            item.AbortAll();
        }

        /// <summary>
        /// Returns the first downloading item with this identifier whose URL list already contains
        /// url; LoadObjects uses this match to avoid queueing the same part twice.
        /// </summary>
        private DownloadObjectItem GetSameURLAndIDDownloadObject(string url, string identifier)
        {
            for (int i = 0; i < _dicDownloading.Count; i++)
            {
                KeyValuePair<int, DownloadObjectItem> current = _dicDownloading.ElementAt(i);
                if (current.Value.identifier == identifier)
                {
                    for (int j = 0; j < current.Value.url.Count; j++)
                    {
                        if (current.Value.url[j] == url)
                            return current.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item in dic with this identifier that does not yet contain url, so
        /// LoadObjects can append a new part to it.
        /// </summary>
        private DownloadObjectItem GetSameIdDownloadObject(Dictionary<int, DownloadObjectItem> dic, string url, string identifier)
        {
            for (int i = 0; i < dic.Count; i++)
            {
                KeyValuePair<int, DownloadObjectItem> current = dic.ElementAt(i);
                if (current.Value.identifier == identifier)
                {
                    bool isSameUrl = false;
                    for (int j = 0; j < current.Value.url.Count; j++)
                    {
                        if (current.Value.url[j] == url)
                        {
                            isSameUrl = true;
                            break;
                        }
                    }
                    if (!isSameUrl)
                        return current.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Buckets all Downloading and Wait items by priority. Super items all start without a
        /// queue; High, Normal and Low then share one counter capped at
        /// MAX_SAME_TIME_DOWNLOAD_OBJECT_COUNT, so higher tiers claim slots first.
        /// </summary>
        private void DownloadWaitingObject()
        {
            List<DownloadObjectItem> lowPriorityList = new List<DownloadObjectItem>();
            List<DownloadObjectItem> normalPriorityList = new List<DownloadObjectItem>();
            List<DownloadObjectItem> highPriorityList = new List<DownloadObjectItem>();
            List<DownloadObjectItem> superPriorityList = new List<DownloadObjectItem>();
            for (int i = 0; i < _dicDownloading.Count; i++)
            {
                KeyValuePair<int, DownloadObjectItem> current = _dicDownloading.ElementAt(i);
                if (current.Value.downloadStatus == DownloadStatus.Downloading || current.Value.downloadStatus == DownloadStatus.Wait)
                {
                    // Normal, and any priority not listed, falls into the normal bucket.
                    switch (current.Value.downloadPriority)
                    {
                        case DownloadPriority.Low:
                            lowPriorityList.Add(current.Value);
                            break;
                        default:
                            normalPriorityList.Add(current.Value);
                            break;
                        case DownloadPriority.High:
                            highPriorityList.Add(current.Value);
                            break;
                        case DownloadPriority.Super:
                            superPriorityList.Add(current.Value);
                            break;
                    }
                }
            }

            // Each tier is ordered by downloadStatus in descending enum order, which decides
            // whether running or waiting items are counted first; the Super list is not sorted.
            highPriorityList.Sort((x, y) => y.downloadStatus.CompareTo(x.downloadStatus));
            normalPriorityList.Sort((x, y) => y.downloadStatus.CompareTo(x.downloadStatus));
            lowPriorityList.Sort((x, y) => y.downloadStatus.CompareTo(x.downloadStatus));

            /*
             * 超高的下载队列，不做排队处理，
             */
            for (int i = 0; i < superPriorityList.Count; i++)
            {
                // Super items start as soon as they wait and never count toward the cap.
                if (superPriorityList[i].downloadStatus == DownloadStatus.Wait)
                {
                    WaitStateToDowloadingState(superPriorityList[i]);
                }
            }

            // With the cap at 5, three running High items and four waiting Normal items start two
            // of the Normal ones, and the other two keep waiting.
            int downloadingCount = 0;
            //下载队列的按照高、普、低优先级
            DownloadingListObj(highPriorityList, ref downloadingCount);
            DownloadingListObj(normalPriorityList, ref downloadingCount);
            DownloadingListObj(lowPriorityList, ref downloadingCount);
        }


        /// <summary>
        /// Items within the cap are started if waiting and counted if already running. Items past
        /// the cap that are running are stopped and put back to Wait, so a newly queued
        /// higher-priority item can displace them.
        /// </summary>
        private void DownloadingListObj(List<DownloadObjectItem> priorityList, ref int loadingCount)
        {
            for (int i = 0; i < priorityList.Count; i++)
            {
                if (loadingCount < MAX_SAME_TIME_DOWNLOAD_OBJECT_COUNT)
                {
                    if (priorityList[i].downloadStatus == DownloadStatus.Wait)
                    {
                        loadingCount++;
                        WaitStateToDowloadingState(priorityList[i]);
                    }
                    else if (priorityList[i].downloadStatus == DownloadStatus.Downloading)
                    {
                        loadingCount++;
                    }
                    continue;
                }

                // This demotion fires no status event, so listeners still see the item's last
                // announced status.
                if (priorityList[i].downloadStatus == DownloadStatus.Downloading)
                {
                    AbortRequest(priorityList[i]);
                    priorityList[i].downloadStatus = DownloadStatus.Wait;
                }
            }
        }

        /// <summary>
        /// The item is marked Downloading before its request is created, so later scheduling passes
        /// count it. The current downloaded length and the time are stored on the item as
        /// lastTotalLength and lastUpdateDateTime.
        /// </summary>
        private void WaitStateToDowloadingState(DownloadObjectItem item)
        {
            Debug.Log(string.Format("Download big file, file tip is {0}; name is {1}; url is {2}.", item.tip, item.itemName, item.url[0]));

            item.downloadStatus = DownloadStatus.Downloading;

            item.lastTotalLength = item.CurrentDownLoadLen();
            item.lastUpdateDateTime = System.DateTime.Now.ToFileTime();

            CreateRequest(item);
            OnObjectStatusChange(item);
        }

        /// <summary>
        /// Complete items are looked up in _dicDownloaded and all other items in _dicDownloading,
        /// so the status must still be the old one when this runs.
        /// </summary>
        private void RemoveObjectItem(DownloadObjectItem item)
        {
            if (item.downloadStatus == DownloadStatus.Complete)
            {
                RemoveItemForDic(_dicDownloaded, item);
            }
            else
            {
                RemoveItemForDic(_dicDownloading, item);
            }
        }

        private bool RemoveItemForDic(Dictionary<int, DownloadObjectItem> dic, DownloadObjectItem removeItem)
        {
            if (dic.ContainsKey(removeItem.uniqueId))
            {
                dic.Remove(removeItem.uniqueId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Zeroes the per-part and total progress and byte counts, but keeps downloadLength, then
        /// deletes the part files and the resume record so that the next request starts from zero.
        /// </summary>
        private void ResetDownloadProgressData(DownloadObjectItem item)
        {
            item.totalProgress = 0;
            if (item.progress != null)
            {
                for (int i = 0; i < item.progress.Count; i++)
                {
                    item.progress[i] = 0;
                }
            }
            if (item.downloaded != null)
            {
                for (int i = 0; i < item.downloaded.Count; i++)
                {
                    item.downloaded[i] = 0;
                }
            }
            DeleteOldFile(item);
        }

        /// <summary>
        /// One try wraps the whole loop, so an exception on one path skips the remaining paths; the
        /// resume record is deleted in every case.
        /// </summary>
        private void DeleteOldFile(DownloadObjectItem item)
        {
            if (item != null && item.fileSavePath != null)
            {
                try
                {
                    for (int i = 0; i < item.fileSavePath.Count; i++)
                    {
                        if (File.Exists(item.fileSavePath[i]))
                        {
                            File.Delete(item.fileSavePath[i]);
                        }
                    }
                }
                catch
                {
                    Debug.LogError("Delete old file exception");
                }
            }
            RecordDownload.DeleteResumeDownloadJson(item);
        }

        /// <summary>
        /// 创建下载请求
        /// </summary>
        /// <param name="item"></param>
        private void CreateRequest(DownloadObjectItem item)
        {
            // The item receives this manager's complete and progress handlers bound to its
            // uniqueId and index through the delegate signatures, then starts its own download.
            item.CreateDownThread(new OnDownloadObjectCompleteDelegate(OnDownloadObjectComplete),
                new OnDownloadObjectProgressDelegate(OnDownloadObjectProgress));
            bool result = item.StartDownload();
            if (SetDownloadStateEvent != null)
            {
                SetDownloadStateEvent.Invoke(true);
            }
        }


        /// <summary>
        /// 以流式方式下载大文件，支持断点续传
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileSavePath"></param>
        /// <param name="callback"></param>
        /// <param name="downloadProgress"></param>
        /// <param name="downloaded"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public HTTPRequest CDownloadBigFile(string url, string fileSavePath, NetworkModule.OnDownloadBigFileComplete callback,
            NetworkModule.OnDownloadBigFileProgress downloadProgress, int downloaded = 0, int index = 0)
        {
            // The streaming callback runs once per batch of fragments, and the closure keeps the
            // running totals between calls; downloaded is the byte offset to resume from, and a
            // negative value is clamped to 0.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("url");
            }
            if (downloaded < 0)
            {
                downloaded = 0;
            }
            string nonce = MathMethods.GetNonce(Login.LoginModule.Instance.GetCurrTime());

            Uri u = new Uri(url);
            int dataLength = 0;
            bool isGetDataLength = false;
            int currentDownloaded = 0;
            bool writeFailed = false;
            // The directory is computed once and created before the first write if it does not
            // exist yet.
            string directory = Path.GetDirectoryName(fileSavePath);
            HTTPRequest request = new HTTPRequest(u, delegate (HTTPRequest req, HTTPResponse resp)
            {
                // After a failed write, the request has been aborted, and any later callbacks are
                // ignored so nothing more is appended or reported.
                if (writeFailed)
                {
                    return;
                }
                // On a request error the bytes gathered so far are still reported, so the item's
                // progress handler can mark it as failed.
                if (req.State == HTTPRequestStates.Error && downloadProgress != null)
                {
                    downloadProgress(index, downloaded + currentDownloaded, downloaded + dataLength);
                }

                if (resp != null)
                {
                    // The length header is read only until it parses once. On a range request it
                    // covers only the remaining bytes, which is why downloaded is added to it when
                    // reporting.
                    if (!isGetDataLength)
                    {
                        string value = resp.GetFirstHeaderValue("content-length");
                        if (int.TryParse(value, out dataLength))
                        {
                            isGetDataLength = true;
                        }
                        // A resume request answered without a range means the server sent the
                        // whole file, so the partial file is deleted and counting starts again
                        // from 0 to avoid appending a full copy after the old bytes.
                        if (downloaded > 0 && resp.GetRange() == null)
                        {
                            try
                            {
                                if (File.Exists(fileSavePath))
                                {
                                    File.Delete(fileSavePath);
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e);
                            }

                            downloaded = 0;
                            Debug.LogError(string.Format("不支持断点续传，下载地址：{0}  保存路径：{1}", url, fileSavePath));
                        }
                    }
                    List<byte[]> streams = resp.GetStreamedFragments();
                    if (streams != null)
                    {
                        foreach (byte[] stream in streams)
                        {
                            currentDownloaded += stream.Length;
                        }
                        try
                        {
                            if (!System.IO.Directory.Exists(directory))
                            {
                                System.IO.Directory.CreateDirectory(directory);
                            }
                            // Fragments are appended to the file, so bytes from a resumed request
                            // follow the ones already on disk.
                            using (FileStream fileStream = new FileStream(fileSavePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                            {
                                foreach (byte[] stream2 in streams)
                                {
                                    fileStream.Write(stream2, 0, stream2.Length);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                            writeFailed = true;
                            req.Abort();
                            return;
                        }
                    }

                    // For example, resuming at 1000 bytes with a content-length of 500 and 200 new
                    // bytes reports 1200 of 1500.
                    if (downloadProgress != null)
                    {
                        downloadProgress(index, downloaded + currentDownloaded, downloaded + dataLength);
                    }
                    bool isInvokeCallback = false;
                    // Completion normally needs the streaming to have finished with exactly
                    // content-length new bytes.
                    if (resp.IsStreamingFinished && downloaded + currentDownloaded == downloaded + dataLength && callback != null)
                    {
                        callback(index);
                        isInvokeCallback = true;
                    }

                    // A request that finished without that byte match still reports completion, at
                    // most once within this callback.
                    if (req.State == HTTPRequestStates.Finished && !isInvokeCallback && callback != null)
                    {
                        //依然回调
                        callback(index);
                    }
                }
            });
            //Streaming mode
            request.UseStreaming = true;
            // Fragments are delivered in 4 KB pieces and caching is off, so the bytes go straight
            // to the file instead of a cache copy.
            request.StreamFragmentSize = 1024 * 4;
            request.DisableCache = true;
            if (downloaded > 0)
            {
                // The Range header asks for data starting at byte offset downloaded.
                request.SetRangeHeader(downloaded);
            }
            request.Send();
            return request;
        }

        /// <summary>
        /// Returns true and sends the item to Error when the recorded sizes disagree with the disk;
        /// the item is handed to RecordDownload.Save in both outcomes.
        /// </summary>
        bool TimingTesting(DownloadObjectItem item)
        {
            bool isError = false;
            if (IsDownloadError(item))
            {
                OnObjectError(item);
                isError = true;
                Debug.LogError("Download Error: The downloaded file is incorrect. Item's name is [" + item.itemName + "].");
            }
            //有两个处理 要么纠错 要么保存
            RecordDownload.Save(item);
            return isError;
        }

        /// <summary>
        /// Callback signatures wired into each item by CreateRequest; index selects the part within
        /// the item's parallel lists.
        /// </summary>
        public delegate void OnDownloadObjectCompleteDelegate(int uniqueId, int index);
        public delegate void OnDownloadObjectProgressDelegate(int uniqueId, int index, int download, int length, HTTPRequestStates states);

        /// <summary>
        /// UnityEvent subclasses for the listener events. The progress event passes the identifier
        /// and the item; the complete event passes the identifier and the final file paths.
        /// </summary>
        public class DownloadObjectEvent : UnityEvent<DownloadObjectItem>
        {

        }

        public class DownloadProgressEvent : UnityEvent<string, DownloadObjectItem>
        {

        }

        public class DownloadCompleteEvent : UnityEvent<string, List<string>>
        {

        }
    }
}
