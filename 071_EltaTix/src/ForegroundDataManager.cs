/*
 * Keeps a table of foreground decorations keyed by id, loaded from local files at Init and then
 * refreshed from the remote resource service. A search asks the service for info packages and
 * downloads the zip of any entry that is new or newer than the local copy. Each zip is unzipped,
 * its config is saved and merged into the table, and the whole table is then filtered by category
 * and keyword. Cover previews take a separate path: a cached texture list, a local cover zip
 * unpacked and loaded in a coroutine, or a download first, with each result announced through
 * OnCoverListLoadCompleted. Init must run before new entries are merged, because it resolves the
 * ForegroundManager used to build them.
 */
using Autofac;
using ForegroundComponent;
using ND3DPPTCommon;
using SylaTec;
using SylaTec.LO;
using PriviZo.NetMonitor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Holds all foreground state in one object: the decoration table, in-flight downloads keyed by
    /// resource identifier, and decoded cover textures keyed by cover zip path.
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    public class ForegroundDataManager
    {
        private ForegroundFileManager _foregroundFileManager;
        private ForegroundManager _foregroundManager;
        /// <summary>
        /// Most recent search request; a new search first clears the callback on the previous one,
        /// detaching its handler, before replacing it.
        /// </summary>
        private PrivateResourcesManager.SearchArgs _searchArgsInstance;

        #region 网络资源数据字段
        /// <summary>
        /// key 前景装饰id
        /// value 前景装饰下载的的项目接口
        /// </summary>
        private Dictionary<string/*id*/, List<SylaTec.DownloadArgs>> _foregroundDownloadingDict = new Dictionary<string, List<SylaTec.DownloadArgs>>();
        /// <summary>
        /// 已搜索剔除的前景资源
        /// </summary>
        private List<string> _foregroundSearchErrors = new List<string>();
        /// <summary>
        /// 前景装饰数据信息下载中字典
        /// </summary>
        private Dictionary<string/*id*/, SylaTec.DownloadArgs> _foregroundInfoDownloadingDict = new Dictionary<string, SylaTec.DownloadArgs>();
        /// <summary>
        /// 有可更新的前景装饰
        /// </summary>
        private List<string> _foregroundUpdates = new List<string>();
        /// <summary>
        /// 封面图片缓存
        /// </summary>
        private Dictionary<string/*封面压缩包路径*/, List<Texture2D>> _iconCacheDict = new Dictionary<string, List<Texture2D>>();
        /// <summary>
        /// Main table of known decorations. LoadLocalForeground replaces it as a whole,
        /// OnLoadLocalForegroundData updates or adds single entries, and ForegroundDictionary
        /// exposes it as is.
        /// </summary>
        private Dictionary<string/*id*/ ,ForegroundDecoration> _foregroundDictionary = new Dictionary<string, ForegroundDecoration>();
        /// <summary>
        /// 前景装饰共享标签
        /// </summary>
        public string[] Tags { get; internal set; }
        #endregion

        #region 下载参数
        private int _curLoadingCount = 0;
        private int _maxLoadingCount = 2;
        private Queue<string> _waitQueue = new Queue<string>();
        #endregion

        /// <summary>
        /// 前景装饰字典数据
        /// </summary>
        public Dictionary<string, ForegroundDecoration> ForegroundDictionary { get => _foregroundDictionary; set => _foregroundDictionary = value; }

        /// <summary>
        /// 前景装饰预览图封面搜索完成Event
        /// </summary>
        private ND3DPPTCommon.WeakAction<string/*请求走的id*/, List<Texture2D>> _onCoverListLoadCompleted = new ND3DPPTCommon.WeakAction<string, List<Texture2D>>();

        /// <summary>
        /// 前景装饰预览图封面搜索完成Event
        /// </summary>
        public event Action<string/*请求走的id*/, List<Texture2D>> OnCoverListLoadCompleted
        {
            // Subscribers are held by a WeakAction rather than a plain delegate field; add and
            // remove only forward to it.
            add => _onCoverListLoadCompleted.Add(value);
            remove => _onCoverListLoadCompleted.Remove(value);
        }
        /// <summary>
        /// The managers are resolved before LoadLocalForeground runs, because that call reads
        /// through _foregroundFileManager.
        /// </summary>
        public void Init()
        {
            // 初始化前景装饰管理器
            _foregroundManager = DependencyInjection.Container.Resolve<ForegroundManager>();
            _foregroundFileManager = DependencyInjection.Container.Resolve<ForegroundFileManager>();
            LoadLocalForeground();
        }

        /// <summary>
        /// 释放缓存及对象引用
        /// </summary>
        public void Release()
        {
            // Empties the table as well, so local decorations return only after another Init; the
            // resolved managers, Tags and _searchArgsInstance are kept.
            _foregroundDownloadingDict.Clear();
            _foregroundSearchErrors.Clear();
            _foregroundInfoDownloadingDict.Clear();
            _foregroundUpdates.Clear();
            _iconCacheDict.Clear();
            _foregroundDictionary.Clear();
            _waitQueue.Clear();
        }

        #region 前景装饰管理逻辑
        /// <summary>
        /// 加载本地装饰数据
        /// </summary>
        private void LoadLocalForeground()
        {
            // 前景资源
            var foregroundLocalDictionary = _foregroundFileManager.LoadLocalForegroundData(string.Empty);
            // A null result keeps the current table (empty on first Init) instead of replacing it.
            if (foregroundLocalDictionary != null)
            {
                // The loaded dictionary becomes the table itself, so any entries added before this
                // point are dropped.
                _foregroundDictionary = foregroundLocalDictionary;
            }
        }

        /// <summary>
        /// 加载装饰列表数据
        /// </summary>
        /// <param name="callback">加载完成回调</param>
        /// <param name="category">装饰类别</param>
        /// <param name="search">搜索</param>
        internal void SearchForegroundDatas(UnityEngine.Events.UnityAction<List<ForegroundDecoration>, bool> callback, string category = null, string search = null)
        {
            // The filter runs inside the remote search callback and reads the whole local table,
            // so results include local entries the server did not return. That callback can fire
            // several times: once when the result page is processed and again after each info
            // download finishes, so the caller may receive the list repeatedly as it grows.
            SearchForeground(success =>
            {
                List<ForegroundDecoration> result = null;
                //搜索过滤操作
                //搜索流程：1. 遍历更新本地列表和下载文件
                //          2.  过滤
                result = new List<ForegroundDecoration>();
                // Emptiness is tested before lower-casing, so an empty string behaves like null
                // and turns that criterion off.
                bool hasCategory = !string.IsNullOrEmpty(category);
                bool hasSearch = !string.IsNullOrEmpty(search);
                category = category?.ToLower();
                search = search?.ToLower();
                // With both terms, one single tag must contain the category, and that same tag or
                // the name must contain the search text. Example: tags Holiday and Red, category
                // holi, search red, name Box: tag 0 lacks red and tag 1 lacks holi, so the
                // decoration is excluded.
                if (hasCategory && hasSearch)
                {
                    foreach (var deco in _foregroundDictionary)
                    {
                        ForegroundDecorationData decoData = deco.Value.Data;
                        for (int i = 0; i < decoData.Tags.Length; i++)
                        {
                            // Several tags can match, so the Contains check on result keeps a
                            // decoration from being added twice.
                            if ((decoData.Tags[i].ToLower().Contains(search)
                                || decoData.name.ToLower().Contains(search))
                                && decoData.Tags[i].ToLower().Contains(category)
                                && !result.Contains(deco.Value))
                            {
                                result.Add(deco.Value);
                            }
                        }
                    }
                }
                else if (hasSearch)
                {
                    // Search alone: a name match adds the decoration at once; otherwise any tag
                    // containing the text adds it.
                    foreach (var deco in _foregroundDictionary)
                    {
                        ForegroundDecorationData decoData = deco.Value.Data;
                        if (decoData.name.ToLower().Contains(search))
                        {
                            result.Add(deco.Value);
                        }
                        else
                        {
                            for (int i = 0; i < decoData.Tags.Length; i++)
                            {
                                if (decoData.Tags[i].ToLower().Contains(search) && !result.Contains(deco.Value))
                                {
                                    result.Add(deco.Value);
                                }
                            }
                        }
                    }
                }
                else if (hasCategory)
                {
                    // Category alone is matched against tags only, never against the name.
                    foreach (var deco in _foregroundDictionary)
                    {
                        ForegroundDecorationData decoData = deco.Value.Data;
                        for (int i = 0; i < decoData.Tags.Length; i++)
                        {
                            if (decoData.Tags[i].ToLower().Contains(category) && !result.Contains(deco.Value))
                            {
                                result.Add(deco.Value);
                            }
                        }
                    }
                }
                else
                {
                    // With no criteria every value is returned, in dictionary order.
                    result = _foregroundDictionary.Values.ToList();
                }
                // success reflects only the remote search; the list is built from local data
                // either way, so false can still arrive with results.
                callback?.Invoke(result, success);
            }, category, search);
        }

        /// <summary>
        /// 搜索前景资源
        /// 条件：前景装饰
        /// </summary>
        /// <param name="callback">返回函数：true表示搜索成功</param>
        /// <param name="category">装饰类别</param>
        /// <param name="search">要搜索的关键词</param>
        /// <param name="limit">最多搜索数</param>
        /// <param name="offset">搜索起点，用于分页</param>
        private void SearchForeground(Action<bool> callback, string category = null, string search = null, int limit = 20, int offset = 0)
        {
            // Without a network the caller gets false at once, no request is sent, and
            // SearchForegroundDatas still filters local data.
            if (!NetMonitorSingleton.Instance.HasNetwork)
            {
                callback(false);
                return;
            }
            // Collects identifiers seen in this result page so a repeated item is handled only
            // once.
            List<string> onlineForegroundSet = new List<string>();
            if (_searchArgsInstance != null)
            {
                _searchArgsInstance.callback = null;
            }
            // The keyword goes to the server as a CustomFilter expression from GetFilter, and the
            // category goes as its own field; with the defaults one page of 20 from offset 0 is
            // fetched.
            _searchArgsInstance = new PrivateResourcesManager.SearchArgs()
            {
                moreFilter = new PrivateResourcesManager.Filter() { CustomFilter = GetFilter(search) },
                category = category,
                offset = offset,
                limit = limit,
            };
            SearchForeground(_searchArgsInstance, (args, result) =>
            {
                if (args.success)
                {
                    result.items.ForEach(data =>
                    {
                        if (data != null && !onlineForegroundSet.Contains(data.identifier))
                        {
                            onlineForegroundSet.Add(data.identifier);
                            string dataPath = ForegroundManager.GetForegroundPath(data.identifier);
                            // A known id is downloaded again only when the server is newer; an
                            // unknown id always starts an info download.
                            if (_foregroundDictionary.ContainsKey(data.identifier))
                            {
                                //对比本地数据
                                ForegroundDecoration foreground = _foregroundDictionary[data.identifier];
                                // Server lastUpdate is turned into ticks to compare with the
                                // stored UpdateTime.
                                long updated = DateTime.Parse(data.lifeCycle.lastUpdate).Ticks;
                                if (!_foregroundDictionary.ContainsKey(foreground.Data.id))
                                {
                                    _foregroundDictionary.Add(foreground.Data.id, foreground);
                                }
                                else
                                {
                                    _foregroundDictionary[foreground.Data.id] = foreground;
                                }
                                // UpdateTime is stored as the server time plus one second by
                                // UnzipDownloadItemRes, so an unchanged package is not newer.
                                // Example: server 10:00:00 stored as 10:00:01, whose ticks exceed
                                // the server's, so no download starts.
                                if (DateTime.Parse(foreground.Data.UpdateTime).Ticks < updated)
                                {
                                    // The id is appended every time an update is found; the list
                                    // is only emptied by Release.
                                    _foregroundUpdates.Add(foreground.Data.id);
                                    DownloadForegroundInfo(data, callback);
                                }
                            }
                            else
                            {
                                DownloadForegroundInfo(data, callback);
                            }
                        }
                    });
                    // true is reported as soon as the page is walked, before the downloads started
                    // above complete.
                    callback?.Invoke(true);
                }
                else
                {
                    callback?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// 加载本地前景装饰数据
        /// </summary>
        /// <param name="foregroundData">前景装饰数据</param>
        /// <param name="blocal">是否为本地资源</param>
        public void OnLoadLocalForegroundData(ForegroundDecorationData foregroundData, bool blocal)
        {
            if (_foregroundDictionary.ContainsKey(foregroundData.id))
            {
                ForegroundDecoration foreground = _foregroundDictionary[foregroundData.id];
                foreground.Data = foregroundData;
                foreground.Local = blocal;
            }
            else
            {
                ForegroundDecoration curForeground = _foregroundManager.GetForegroundDecoration(foregroundData);
                curForeground.Local = blocal;
                _foregroundDictionary.Add(foregroundData.id, curForeground);
            }
        }

        /// <summary>
        /// 从网络获取远程装饰数据
        /// </summary>
        /// <param name="data"></param>
        private void DownloadForegroundInfo(SylaTec.ResourceData data, Action<bool> callback)
        {
            // An identifier already downloading is skipped, so repeated searches do not start a
            // second download of the same package.
            if (_foregroundInfoDownloadingDict.ContainsKey(data.identifier)) return;
            // The identifier is used as the folder, so the zip lands in the decoration's own
            // directory.
            SylaTec.DownloadArgs curDownloadArgs = GetDownloadArgs(data.identifier, data);
            // Null means the resource has no source entry in its techInfo, and the item is skipped
            // without a callback.
            if (curDownloadArgs != null)
            {
                curDownloadArgs.OnDownloadCompleted += (arg) =>
                {
                    DownloadForegroundInfoComplete(arg);
                    // The search callback runs with true after every completion, whether or not
                    // CheckArgs accepted the download.
                    callback.Invoke(true);
                };
                // The server lastUpdate travels in custom so UnzipDownloadItemRes can stamp
                // UpdateTime from it.
                curDownloadArgs.custom = data.lifeCycle.lastUpdate;
                _foregroundInfoDownloadingDict.Add(data.identifier, curDownloadArgs);
                SylaTec.PrivateResourcesManager.Instance.CreateDownload(curDownloadArgs, false);
            }
        }


        /// <summary>
        ///  下载前景装饰信息完成事件
        /// </summary>
        /// <param name="args">下载参数 </param>
        private void DownloadForegroundInfoComplete(SylaTec.DownloadArgs args)
        {
            // Errors while unzipping or parsing are logged here and not passed on to the search
            // callback.
            try
            {
                // If CheckArgs fails, the identifier stays in _foregroundInfoDownloadingDict, and
                // later searches skip that package.
                if (CheckArgs(args))
                {
                    UnzipDownloadItemRes(args);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// 下载前景装饰内容进度事件 | 暂时没用
        /// </summary>
        /// <param name="args">装饰下载参数</param>
        private void DownloadProgress(SylaTec.DownloadArgs args)
        {
            // Finds which decoration's download list holds these args, copies the progress onto it
            // and stops at the first match.
            ForegroundDecoration foreground = null;
            foreach (var item in _foregroundDownloadingDict)
            {
                if (item.Value.Contains(args))
                {
                    var foregroundData = _foregroundDictionary[item.Key];
                    if (foregroundData != null)
                    {
                        foregroundData.DownloadProgress = args.progress;
                        if(foregroundData.DownloadProgress>= 1)
                        {
                            foreground = foregroundData;
                        }
                    }
                    break;
                }

            }
            if (foreground != null)
            {

            }
        }

        /// <summary>
        /// 解压到文件夹，生成covers, textures等管理文件
        /// </summary>
        /// <param name="args">下载参数</param>
        private void UnzipDownloadItemRes(SylaTec.DownloadArgs args)
        {
            // The zip is extracted next to itself, into the decoration's folder.
            string path = Path.GetDirectoryName(args.savePath);
            if (!string.IsNullOrEmpty(path))
            {
                string configPath = Path.Combine(path, "ForegroundInfo.json");
                if (File.Exists(args.savePath))
                    new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(args.savePath, path, string.Empty);
                // Only an archive containing ForegroundInfo.json updates the table; without it the
                // zip is still deleted below.
                if (File.Exists(configPath))//解压后，配置文件写入本地数据
                {
                    ForegroundDecorationData foregroundData = ParseForegroundInfo(configPath);
                    // The id is forced to the download identifier so the entry matches the key
                    // used by searches.
                    foregroundData.id = args.identifier;
                    // Example: a lastUpdate of 10:00:00 is saved as 10:00:01, which keeps the
                    // comparison in SearchForeground from seeing the package as newer next time.
                    foregroundData.UpdateTime = DateTime.Parse(args.custom).AddSeconds(1).ToString();
                    foregroundData.Save(path);
                    // Merged with Local false; DownloadForeground sets it true once the decoration
                    // asset itself is fetched.
                    OnLoadLocalForegroundData(foregroundData, false);
                }
            }
            // The zip is removed even when the folder path was empty and nothing was extracted.
            if (File.Exists(args.savePath))
                File.Delete(args.savePath);
            // Clearing the in-flight entry lets a later search download this identifier again.
            _foregroundInfoDownloadingDict.Remove(args.identifier);
        }

        /// <summary>
        /// 获取文件下载信息
        /// </summary>
        /// <param name="foregroundPath">文件信息的路径</param>
        /// <returns>表示装饰文件信息类</returns>
        private ForegroundDecorationData ParseForegroundInfo(string foregroundPath)
        {
            // Returns null when the file is missing; read and JSON errors are rethrown to the
            // caller.
            try
            {
                if (File.Exists(foregroundPath))
                {
                    string jsonText = File.ReadAllText(foregroundPath);
                    ForegroundDecorationData foreground = JsonConvert.DeserializeObject<ForegroundDecorationData>(jsonText);
                    return foreground;
                }
                return null;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 获取下载参数
        /// </summary>
        /// <param name="folder">文件夹目录</param>
        /// <param name="data">资源数据</param>
        /// <param name="customName">自定义文件名</param>
        /// <param name="platform">平台参数</param>
        /// <returns></returns>
        private SylaTec.DownloadArgs GetDownloadArgs(
            string folder,
            SylaTec.ResourceData data,
            string customName = null,
            string platform = "source",
            Action<SylaTec.DownloadArgs> onDownloadComplete = null)
        {
            // Returns null for an empty folder, missing techInfo, or no techInfo entry for the
            // platform, which is source by default.
            if (string.IsNullOrEmpty(folder) || data?.techInfo == null || !data.techInfo.ContainsKey(platform)) return null;
            string url = SylaTec.PrivateResourcesManager.Instance.GetResourceUrl(data, platform);
            string ext = Path.GetExtension(url);
            // The file name is customName, or else the identifier, plus the URL's extension.
            // Example: folder abc, identifier abc, a URL ending in .zip gives abc/abc.zip under
            // the foreground root.
            string fileName = (string.IsNullOrEmpty(customName) ? data.identifier : customName) + ext;
            string savePath = ForegroundManager.GetForegroundPath(folder + "/" + fileName);

            return new SylaTec.DownloadArgs
            {
                identifier = data.identifier,
                url = url,
                savePath = savePath,
                OnDownloadProgress = OnDownloadProgressEvent,
            };
        }

        /// <summary>
        /// 下载进度回调
        /// </summary>
        /// <param name="args"></param>
        private void OnDownloadProgressEvent(SylaTec.DownloadArgs args)
        {
            // Only downloads listed in _foregroundDownloadingDict update a decoration, and the
            // first list containing the args wins.
            foreach (var item in _foregroundDownloadingDict)
            {
                if (item.Value.Contains(args))
                {
                    var foreground = _foregroundDictionary[item.Key];
                    foreground.DownloadProgress = args.progress;
                    break;
                }
            }
        }

        /// <summary>
        /// 下载前景装饰资源
        /// </summary>
        /// <param name="foreground">前景装饰</param>
        /// <param name="OnLoadComplete">下载完成回调：成功时返回本地路径，失败时返回错误信息</param>
        public void DownloadForeground(ForegroundDecoration foreground, UnityEngine.Events.UnityAction<string, bool> OnLoadComplete)
        {
            // Fetches the decoration asset by resourceId through ResFactory, separate from the
            // info zip. On success the decoration is marked Local and the local path is passed; on
            // failure the error text is passed with false.
            GarreLor.ResFactory.Instance.GetAssetFile(foreground.Data.resourceId, info =>
            {
                if (string.IsNullOrEmpty(info.Error))
                {
                    foreground.Local = true;
                    OnLoadComplete.Invoke(info.LocalPath, true);
                }
                else
                {
                    Debug.LogError("Foreground resourceid:" + foreground.Data.resourceId);
                    Debug.LogError(info.Error);
                    OnLoadComplete.Invoke(info.Error, false);
                }
            }, null, false, "");
        }

        /// <summary>
        /// 搜索前景装饰信息资源
        /// </summary>
        /// <param name="searchArgs">搜索参数</param>
        /// <param name="callback">搜索完成回调</param>
        public void SearchForeground(PrivateResourcesManager.SearchArgs searchArgs, Action<PrivateResourcesManager.SearchArgs, PrivateResourcesManager.SearchResult> callback)
        {
            // Sets the foreground info category path and attaches the callback before handing the
            // request to Search3DPPT; a null searchArgs is passed through unchanged.
            if (searchArgs != null)
            {
                searchArgs.categoryPaths = "前景装饰_前景装饰信息";
                searchArgs.callback = callback;
            }
            SylaTec.PrivateResourcesManager.Instance.Search3DPPT(searchArgs, null);
        }
        #endregion

        #region 前景素材预览图文件管理及操作逻辑
        /// <summary>
        /// 从缓存中获取封面图片列表
        /// </summary>
        /// <param name="path">资源目录</param>
        /// <returns>获取到的图片</returns>
        public List<Texture2D> GetCoverTexture(string path)
        {
            // The cache is keyed by the full cover zip path, as GetCover and AsycLoadTexture2D
            // build it, not by decoration id.
            if (_iconCacheDict.ContainsKey(path))
            {
                return _iconCacheDict[path];
            }
            return null;
        }

        /// <summary>
        /// 获取前景封面
        /// </summary>
        /// <param name="previewData">前景描述类</param>
        public void GetCover(ForegroundDecorationData previewData)
        {
            // A decoration without a cover gets no event at all.
            if (string.IsNullOrEmpty(previewData.Cover))
            {
                return;
            }
            // Example: id abc with Cover c1 gives abc/c1.zip under the foreground root.
            string path = ForegroundManager.GetForegroundPath(previewData.id + "/" + previewData.Cover + ".zip");
            if (_iconCacheDict.ContainsKey(path))
            {
                // A cache hit raises the event synchronously inside this call.
                _onCoverListLoadCompleted.Invoke(previewData.id, _iconCacheDict[path]);
            }
            else if (File.Exists(path))
            {
                // A local zip is unpacked and loaded in a coroutine task, and the event fires when
                // loading ends.
                ND3DPPTCommon.Task.CreateTask(AsycLoadTexture2D(previewData.id, path), true);
            }
            else
            {
                //下载
                SylaTec.PrivateResourcesManager.Instance.Search3DPPT(new PrivateResourcesManager.SearchArgs
                {
                    moreFilter = new PrivateResourcesManager.Filter { Identifiers = new List<string> { Path.GetFileNameWithoutExtension(previewData.Cover) } },
                    callback = (searchArgs, result) =>
                    {
                        if (!searchArgs.success) return;
                        result.items.ForEach(data =>
                        {
                            // Cover downloads share _foregroundInfoDownloadingDict with info
                            // downloads, so one identifier is never fetched twice at once.
                            if (_foregroundInfoDownloadingDict.ContainsKey(data.identifier)) return;
                            SylaTec.DownloadArgs curDownloadArgs = GetDownloadArgs(previewData.id, data);
                            if (curDownloadArgs != null)
                            {
                                curDownloadArgs.OnDownloadCompleted += (arg) =>
                                {
                                    OnDownloadCoverCompleteEvent(previewData.id, arg);
                                };
                                _foregroundInfoDownloadingDict[data.identifier] = curDownloadArgs;
                                SylaTec.PrivateResourcesManager.Instance.CreateDownload(curDownloadArgs, false);
                            }
                        });
                    }
                }, null);
            }
        }

        /// <summary>
        /// 下载封面完成
        /// </summary>
        /// <param name="id"></param>
        /// <param name="args"></param>
        private void OnDownloadCoverCompleteEvent(string id, SylaTec.DownloadArgs args)
        {
            try
            {
                // The in-flight entry is removed only on success, so a failed cover download
                // blocks another try for that identifier until Release.
                if (CheckArgs(args))
                {
                    _foregroundInfoDownloadingDict.Remove(args.identifier);
                    // The downloaded zip path becomes the cache key when the textures are stored.
                    ND3DPPTCommon.Task.CreateTask(AsycLoadTexture2D(id, args.savePath), true);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        /// <summary>
        /// 清空封面图片缓存
        /// </summary>
        public void ClearTextureCache()
        {
            // Drops the texture lists, then asks AssetUnloadHelper to unload unused assets.
            _iconCacheDict.Clear();
            SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
        }

        /// <summary>
        /// 下载完成的封面异步加载
        /// </summary>
        /// <param name="id">前景Id</param>
        /// <param name="fullpath">封面压缩包路径</param>
        /// <returns></returns>
        public System.Collections.IEnumerator AsycLoadTexture2D(string id, string fullpath)
        {
            // The Cover folder sits beside the zip; the zip is extracted only when that folder is
            // missing, so later calls reuse it.
            string coverPath = Path.Combine(Path.GetDirectoryName(fullpath), "Cover");
            if (!Directory.Exists(coverPath))
            {
                UnzipCovers(fullpath);
            }
            // If extraction failed, nothing is cached and no event fires.
            if (Directory.Exists(coverPath))
            {
                List<Texture2D> texture2Ds = new List<Texture2D>();

                // Numbering starts at screenShot_2 and stops at the first missing index, so
                // indices 0 and 1 are never read and a gap ends the list. Example: files 2, 3 and
                // 5 load only 2 and 3.
                int i = 2;
                string path = Path.Combine(coverPath, string.Format("screenShot_{0}.png", i));
                while (File.Exists(path))
                {
                    WWW www;
                    if (!path.StartsWith("file://"))
                    {
                        www = new WWW("file://" + path);
                    }
                    else
                    {
                        www = new WWW(path);
                    }
                    // Each image is awaited in turn, one request at a time.
                    yield return www;
                    Texture2D tex = null;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        // The 8x8 size is a placeholder that LoadImage replaces with the decoded
                        // size.
                        tex = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                        tex.LoadImage(www.bytes);
                        tex.Compress(true);
                        tex.Apply();
                        // A texture with either side still 8 is rejected as not decoded. Example:
                        // an image of 8x64 is rejected as well.
                        if (tex != null && tex.height != 8 && tex.width != 8 && !texture2Ds.Contains(tex))
                        {
                            texture2Ds.Add(tex);
                        }
                        else
                        {
                            LogHelper.Log("texture is null or height width == 8 ", LogHelper.LogType.Info);
                        }
                    }
                    else
                    {
                        LogHelper.Log("## Uni Output ## cls:ScenePreviewDataManager func:AsycLoadTexture2D info: request error " + www.error, LogHelper.LogType.Info);
                    }
                    i++;
                    path = Path.Combine(coverPath, string.Format("screenShot_{0}.png", i));
                    tex = null;
                }
                // Stored even when empty, so a later GetCover returns the empty list from the
                // cache without reading disk.
                _iconCacheDict[fullpath] = texture2Ds;
                _onCoverListLoadCompleted.Invoke(id, texture2Ds);
            }
        }

        /// <summary>
        /// 解压封面
        /// </summary>
        /// <param name="path">Covers压缩包地址</param>
        private void UnzipCovers(string path)
        {
            try
            {
                // Errors are only logged, so AsycLoadTexture2D simply finds no Cover folder and
                // ends.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    new ICSharpCode.SharpZipLib.Zip.FastZip().ExtractZip(path, Path.Combine(Path.GetDirectoryName(path), "Cover"), string.Empty);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        #endregion

        #region Common
        /// <summary>
        /// 检查下载项
        /// </summary>
        /// <param name="args">下载参数</param>
        /// <returns>是否成功</returns>
        private bool CheckArgs(SylaTec.DownloadArgs args)
        {
            // True only when a request exists and reports finished.
            if (args?.DownloadRequest == null)
            {
                return false;
            }
            return args.DownloadRequest.IsFinished();
        }

        /// <summary>
        /// Builds the server filter as a title clause and a tags clause joined by or. Example:
        /// sn'ow gives title.default_raw like '*snow*' or tags.default_raw like '*snow*'.
        /// </summary>
        public string GetFilter(string contains)
        {
            List<string> filters = new List<string>();
            if (!string.IsNullOrEmpty(contains))
            {
                contains = contains.Replace("'", string.Empty);
            }
            // Checked again after removing quotes, since input made only of quotes becomes empty
            // and then yields an empty filter string.
            if (!string.IsNullOrEmpty(contains))
            {
                filters.Add("title.default_raw like '*" + contains + "*'");
            }
            if (!string.IsNullOrEmpty(contains)) filters.Add("tags.default_raw like '*" + contains + "*'");
            return string.Join(" or ", filters.ToArray());
        }
        #endregion

    }
}
