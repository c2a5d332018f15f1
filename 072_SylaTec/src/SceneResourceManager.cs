/*
 * Lazily created singleton that fronts four work queues for scene resources: online file downloads
 * into ResPath, local texture loading, camera-track snapshots and asset bundle downloads. Init
 * sets ResPath to a SceneRes folder under the given path and must run before any method that
 * builds a local path. Video URL lookups, texture loads and snapshots report their results through
 * events keyed by identifier or index. Bundle downloads report through callbacks passed with each
 * call. Release releases all four queues.
 */
using System;
using System.Collections;
using System.IO;
using ND3DPPTCommon;
using UnityEngine;

namespace SylaTec
{
    public class SceneResourceManager
    {
        private static readonly object Locker = new object();
        
        private static SceneResourceManager _instance;

        public static SceneResourceManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new SceneResourceManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The queues are created with the instance; Release releases them but does not recreate
        /// them.
        /// </summary>
        private readonly OnlineResourceDownloadWorkQueue _onlineResourceDownloadWorkQueue = new OnlineResourceDownloadWorkQueue();
        private readonly LocalTextureLoadWorkQueue _localTextureLoadWorkQueue = new LocalTextureLoadWorkQueue();
        private readonly TrackSnapshotWorkQueue _trackSnapshotWorkQueue = new TrackSnapshotWorkQueue();
        private readonly AssetBundleDownloadWorkQueue _assetBundleDownloadWorkQueue = new AssetBundleDownloadWorkQueue();

        private SceneResourceManager() { }

        /// <summary>
        /// 查找视频播放地址的事件
        /// </summary>
        private readonly WeakAction<string, string> _onSearchVideoUrlCompleted = new WeakAction<string, string>();
        public event Action<string, string> OnSearchVideoUrlCompleted
        {
            add { _onSearchVideoUrlCompleted.Add(value); }
            remove { _onSearchVideoUrlCompleted.Remove(value); }
        }

        /// <summary>
        /// 下载并加载网络图片的事件
        /// </summary>
        private readonly WeakAction<string, Texture> _onLoadOnlineTextureCompleted = new WeakAction<string, Texture>();
        public event Action<string, Texture> OnLoadOnlineTextureCompleted
        {
            add { _onLoadOnlineTextureCompleted.Add(value); }
            remove { _onLoadOnlineTextureCompleted.Remove(value); }
        }

        /// <summary>
        /// 对场景运镜路径截图回调的事件
        /// </summary>
        private readonly WeakAction<int, Texture> _onSnapshotSceneTrackCompleted = new WeakAction<int, Texture>();
        public event Action<int, Texture> OnSnapshotSceneTrackCompleted
        {
            add { _onSnapshotSceneTrackCompleted.Add(value); }
            remove { _onSnapshotSceneTrackCompleted.Remove(value); }
        }

        /// <summary>
        /// 本地资源存放路径
        /// </summary>
        public string ResPath { get; private set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string path)
        {
            var tempResPath = Path.Combine(path, "SceneRes");
            // Resource identifiers are used directly as file names inside this folder.
            ResPath = tempResPath;
        }

        /// <summary>
        /// 释放相关资源
        /// </summary>
        public void Release()
        {
            _onlineResourceDownloadWorkQueue.Release();
            _localTextureLoadWorkQueue.Release();
            _trackSnapshotWorkQueue.Release();
            _assetBundleDownloadWorkQueue.Release();
        }

        /// <summary>
        /// 场景运镜路径截图
        /// </summary>
        /// <param name="index"></param>
        public void SnapshotSceneTrack(int index)
        {
            // The queue's result for the index is forwarded to OnSnapshotSceneTrackCompleted.
            _trackSnapshotWorkQueue.CreateTask(index, (index0, tex) =>
            {
                _onSnapshotSceneTrackCompleted?.Invoke(index0, tex);
            });
        }

        private string GetResFullPath(string identifier)
        {
            // ResPath must be set by Init first, since Path.Combine throws on a null part.
            return Path.Combine(ResPath, identifier);
        }

        public void SaveIECache(string identifier, string url)
        {
            // 因为 资源可能会使用 一些视频格式(.mkv, 这种格式的视频, AVPro 不能进行播放), 然后 AVPro 播放的时候会先通过 IE 进行下载
            // 所以这里在 下载完成之后, 将下载的内容读取出来, 保存一份相同的

            if (!PlatformUtility.IsWindows)
            {
                return;
            }
            // Only an http URL with an identifier goes on; on other platforms the method has
            // already returned.
            if (string.IsNullOrEmpty(identifier) || string.IsNullOrEmpty(url) || !url.TrimStart().StartsWith("http"))
            {
                return;
            }
            // The text after the last "v0.1" is the key for the cache lookup. For a URL of the
            // form host/v0.1/path it is /path, and a URL without the marker is used whole.
            string[] splitted = url.Split(new string[] { "v0.1" }, StringSplitOptions.None);
            if (splitted.Length < 1)
            {
                return;
            }
            var cachedFilePath = AvProVideoCode.IECacheHelper.QueryPathForCachedFile(splitted[splitted.Length - 1]);
            if (string.IsNullOrEmpty(cachedFilePath))
            {
                return;
            }

            // The copy runs as a coroutine task rather than inline.
            ND3DPPTCommon.Task.CreateTask(CopyTask(identifier, cachedFilePath, true), true);
        }


        IEnumerator CopyTask(string identifier, string ieCachePath, bool overwrite)
        {
            // Waits one second before reading the cache, then skips the copy when a local file of
            // the same length already exists.
            yield return new WaitForSeconds(1);
            var localPath = GetResFullPath(identifier);
            var localFile = new FileInfo(localPath);
            var cacheFile = new FileInfo(ieCachePath);
            if (localFile.Exists && localFile.Length == cacheFile.Length)
            {
                yield break;
            }

            try
            {
                File.Copy(ieCachePath, localPath, overwrite);
            }
            catch (Exception ex)
            {
                // Copy failures are logged, and the coroutine ends.
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// 查找在线视频资源
        /// </summary>
        /// <param name="identifier"></param>
        public void SearchOnlineVideo(string identifier)
        {
            if (!string.IsNullOrEmpty(identifier))
            {
                // The local file is reported first, or the text "http not network" when it is
                // missing and there is no network. The online search runs in every case.
                var localHas = false;

                // 先查找本地资源
                string localPath = GetResFullPath(identifier);
                if (File.Exists(localPath))
                {
                    localHas = true;
                    _onSearchVideoUrlCompleted?.Invoke(identifier, localPath);
                }
                else if (!PriviZo.NetMonitor.NetMonitorSingleton.Instance.HasNetwork)
                {
                    _onSearchVideoUrlCompleted?.Invoke(identifier, "http not network");
                }
                // 再查找在线资源
                PrivateResourcesManager.Instance.SearchVideo(new PrivateResourcesManager.SearchArgs()
                {
                    moreFilter = new PrivateResourcesManager.Filter()
                    {
                        Identifiers = new System.Collections.Generic.List<string>(1) { identifier }
                    },
                    callback = (searchArgs, result) =>
                    {
                        // Each found item for which HasLatestRes is true reports its source URL,
                        // so listeners may get both a local path and a URL for one identifier.
                        // Null is reported only when the search finds nothing and no local file
                        // was reported.
                        if (searchArgs.success && result?.items != null && result.items.Count > 0)
                        {
                            result.items.ForEach(data =>
                            {
                                if (PrivateResourcesManager.Instance.HasLatestRes(ResPath, data, "source"))
                                {
                                    string url = PrivateResourcesManager.Instance.GetResourceUrl(data, "source");
                                    _onSearchVideoUrlCompleted?.Invoke(data.identifier, url);
                                }
                            });
                        }
                        else if (!localHas)
                        {
                            _onSearchVideoUrlCompleted?.Invoke(identifier, null);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 加载在线图片资源
        /// </summary>
        /// <param name="identifier"></param>
        public void LoadOnlineTexture(string identifier)
        {
            if (!string.IsNullOrEmpty(identifier))
            {
                var localHas = false;
                // 先加载本地资源
                LoadLocalTexture(GetResFullPath(identifier), (path, tex) =>
                {
                    if (tex != null)
                    {
                        localHas = true;
                        _onLoadOnlineTextureCompleted?.Invoke(identifier, tex);
                    }
                });

                // 再查找下载在线资源，不管本地有冇，都去下载，然后判断是否有下载成功的，有则再加载一遍
                DownloadOnlineRes(identifier, (id, filePath, isDownload) =>
                {
                    if (isDownload)
                    {
                        LoadLocalTexture(filePath, (path, tex) =>
                        {
                            _onLoadOnlineTextureCompleted?.Invoke(identifier, tex);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 下载在线资源，但是暂时不加载，如果文件已存在则不下载，仍然返回已存在的
        /// </summary>
        public void DownloadOnlineResByBackground(string identifier)
        {
            // Passes no callback, so the result is not reported.
            DownloadOnlineRes(identifier, null);
        }

        private void DownloadOnlineRes(string identifier, Action<string, string, bool> callback)
        {
            if (!string.IsNullOrEmpty(identifier))
            {
                // 下载资源，如果本地已存在则不下载
                _onlineResourceDownloadWorkQueue.CreateWork(identifier, GetResFullPath(identifier), callback);
            }
        }

        private void LoadLocalTexture(string path, Action<string, Texture> callback)
        {
            // A missing file answers at once with a null texture instead of queuing work.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                callback?.Invoke(path, null);
            }
            else
            {
                _localTextureLoadWorkQueue.CreateWork(path, callback);
            }
        }

        #region Asset Bundle

        public bool IsAssetBundleDownloading(string guid)
        {
            // Bundle work is keyed by guid, and these methods only forward to the bundle queue.
            return _assetBundleDownloadWorkQueue.IsAssetBundleDownlading(guid);
        }

        public void AddAssetBundleDownloadingListener(string guid, Action<string, bool> finishCallback, Action<string, float> progressCallback)
        {
            _assetBundleDownloadWorkQueue.AddWorkListener(guid, finishCallback, progressCallback);
        }

        public void DownloadAssetBundle(string guid, int order, Action<string, bool> finishCallback = null, Action<string, float> progressCallback = null)
        {
            // order is passed to the queue unchanged; SceneDataManager uses 0, 10 and 100.
            _assetBundleDownloadWorkQueue.CreateWork(guid, order, finishCallback, progressCallback);
        }

        public void StopDownloadingAssetBundle(string guid)
        {
            _assetBundleDownloadWorkQueue.StopWork(guid);
        }

        #endregion
    }
}
