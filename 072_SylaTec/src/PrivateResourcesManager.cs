/*
 * Searches a remote resource catalogue and downloads its files, with both kinds of work held back
 * until there is network and a sign-in. A lazily created singleton loads category codes, category
 * path codes and per-build connection settings from StreamingAssets when it is first built. Init
 * then subscribes to network changes and signs in. Searches made while offline or before sign-in
 * are queued and replayed later; online searches become a signed JSON POST whose reply is parsed
 * into a SearchResult for the caller's callback. At most five downloads run at once, and extra
 * ones wait in a list that NextDownloadTask drains as slots free up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BestHTTP;
using HTTPModule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.Network.Login;
using PriviZo.NetMonitor;
using UnityEngine;

namespace SylaTec
{
    public class PrivateResourcesManager
    {
        private const string ConfigPath = "Config/PrivateResources";
        private const string CategoryCodeName = "CategoryCode.json";
        private const string CategoryPathCodeName = "CategoryPathCode.json";
        private const string ConnectionConfigName = "ConnectionConfig.json";

        private static PrivateResourcesManager _instance;
        /// <summary>
        /// Double-checked lock: the outer null test skips locking once the instance exists, and the
        /// inner test stops two threads that both passed the first test from each constructing one
        /// and running LoadConfig twice.
        /// </summary>
        public static PrivateResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PrivateResourcesManager();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Keyed by CategoryCode.name. When the JSON holds duplicate names, the first entry wins.
        /// </summary>
        private readonly Dictionary<string, CategoryCode> _categoryCodeDict = new Dictionary<string, CategoryCode>();
        /// <summary>
        /// Maps a path key to its category path code for the current build type. Later duplicates
        /// overwrite earlier ones.
        /// </summary>
        private readonly Dictionary<string, string> _categoryCodePathDict = new Dictionary<string, string>();
        /// <summary>
        /// Searches held back until the network is up and sign-in has completed. The field is
        /// public, so outside code can change the queue directly.
        /// </summary>
        public List<SearchArgs> _waitSearchList = new List<SearchArgs>();

        /// <summary>
        /// Caps concurrent downloads in StartDownload and NextDownloadTask. CreateDownload also
        /// uses it as the limit on a request's error count.
        /// </summary>
        private const int MaxDownloadCount = 5;
        /// <summary>
        /// Downloads that have been started and not yet reported complete or stopped.
        /// </summary>
        private readonly List<DownloadArgs> _downloadingList = new List<DownloadArgs>();
        /// <summary>
        /// Downloads waiting for a free slot or for the network. NextDownloadTask takes them in
        /// FIFO order.
        /// </summary>
        private readonly List<DownloadArgs> _waitDownloadList = new List<DownloadArgs>();

        /// <summary>
        /// Null when the config helper yields nothing for the current build type. Searches are then
        /// dropped, no URLs are produced and CreateDownload returns false.
        /// </summary>
        private ConnectionConfig _connectionConfig;

        /// <summary>
        /// Set only in OnLoginCompleteEvent. IsLogined depends solely on whether this is non-null.
        /// </summary>
        private LoginData _loginData;
        public bool IsLogined => _loginData != null;

        private static readonly object Locker = new object();

        /// <summary>
        /// Shape of the search reply. JsonConvert fills items and total from the matching JSON
        /// keys.
        /// </summary>
        public class SearchResult
        {
            public List<ResourceData> items;
            public int total;
        }

        public class Filter
        {
            public List<string> Identifiers;
            public string CustomFilter;

            /// <summary>
            /// A non-empty CustomFilter wins. Otherwise the identifiers are OR-joined: Identifiers
            /// ["a","b"] gives "identifier eq 'a' or identifier eq 'b'". The result is null or
            /// empty when neither is set, which SearchResources treats as no extra filter.
            /// </summary>
            public string GetFilter()
            {
                string filter = CustomFilter;
                if (string.IsNullOrEmpty(filter) && Identifiers != null && Identifiers.Count > 0)
                {
                    IEnumerable<string> filterArray = Identifiers.Select(id => $"identifier eq '{id}'");
                    filter = string.Join(" or ", filterArray.ToArray());
                }
                return filter;
            }
        }

        /// <summary>
        /// Field names meant for building CustomFilter expressions.
        /// </summary>
        public static class FilterFlag
        {
            public const string Tags = "tags.default_raw";
            public const string Title = "title.default_raw";
            public const string Identifier = "identifier";
        }

        /// <summary>
        /// One search request plus its outcome. The callback receives this same instance, with
        /// success already set. When order, language, result or select is null, SearchResources
        /// falls back to a default value.
        /// </summary>
        public class SearchArgs
        {
            public Filter moreFilter;
            public Filter notFilter;
            public string category;
            public string categoryPaths;
            public string language;
            public int limit = 100;
            public int offset = 0;
            public string order;
            public string result;
            public string select;
            public bool success;
            public string custom;
            public Action<SearchArgs, SearchResult> callback;
        }

        /// <summary>
        /// One entry of CategoryCode.json. SearchArgs.category must equal name for the res_type and
        /// code clause to be added.
        /// </summary>
        private class CategoryCode
        {
            public string name;
            public string res_type;
            public string code;
        }

        /// <summary>
        /// Per-build-type entry of ConnectionConfig.json. Id goes into every search filter,
        /// SearchHost plus SearchUrl form the search address, and DownloadHost replaces ${ref-path}
        /// in resource locations.
        /// </summary>
        private class ConnectionConfig
        {
            public string Id;
            public string DownloadHost;
            public string SearchHost;
            public string SearchUrl;
        }

        /// <summary>
        /// The constructor is private, so only Instance creates an object. Config files are read
        /// here, so the first Instance access does file I/O on the calling thread.
        /// </summary>
        private PrivateResourcesManager()
        {
            LoadConfig();
        }

        /// <summary>
        /// Must be called for anything to go online. Without it no sign-in starts and every search
        /// stays queued.
        /// </summary>
        public void Init()
        {
            NetMonitorSingleton.Instance.OnNetChanged += OnNetChangedEvent;
            if (NetMonitorSingleton.Instance.HasNetwork)
            {
                Login();
            }
        }

        /// <summary>
        /// Active requests are aborted before the lists are emptied. Queued searches are dropped
        /// without their callbacks ever running.
        /// </summary>
        public void Release()
        {
            NetMonitorSingleton.Instance.OnNetChanged -= OnNetChangedEvent;
            _downloadingList.ForEach(args => {
                args?.DownloadRequest?.Abort();
            });
            _waitSearchList.Clear();
            _downloadingList.Clear();
            _waitDownloadList.Clear();
        }

        /// <summary>
        /// Losing the network does nothing here. When the network returns and there is no sign-in
        /// yet, this signs in, and the completion handler then flushes the queues. When already
        /// signed in, it replays queued searches, restarts every entry in _downloadingList and
        /// fills the remaining slots from the waiting list.
        /// </summary>
        private void OnNetChangedEvent(bool has)
        {
            if (has)
            {
                if (!IsLogined)
                {
                    Login();
                }
                else
                {
                    _waitSearchList.ForEach(SearchResources);
                    _waitSearchList.Clear();
                    _downloadingList.ForEach(StartDownload);
                    NextDownloadTask();
                }
            }
        }

        /// <summary>
        /// Picks one of two credential sets by build type. Any other build type throws
        /// ArgumentOutOfRangeException, out of Init or the network-change handler.
        /// </summary>
        private void Login()
        {
            switch(RunEnvironment.Instance.BuildType)
            {
                case BuildType.Pico:
                case BuildType.EChina:
                case BuildType.OverSea:
                case BuildType.Eacon:
                    LoginModule.Instance.CLoginS("YOUR_USER_NAME_1", "YOUR_PASSWORD_1", "YOUR_ORG_1", OnLoginCompleteEvent, null);
                    break;
                case BuildType.TaiYu:
                case BuildType.MiniSoftware:
                case BuildType.ND:
                case BuildType.ND2:
                case BuildType.ND3:
                    LoginModule.Instance.CLoginS("YOUR_USER_NAME_2", "YOUR_PASSWORD_2", "YOUR_ORG_2", OnLoginCompleteEvent, null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// _loginData must be assigned before the replay. Otherwise SearchResources would see no
        /// sign-in and simply queue each search again.
        /// </summary>
        private void OnLoginCompleteEvent(LoginData data)
        {
            _loginData = data;
            _waitSearchList.ForEach(SearchResources);
            _waitSearchList.Clear();
            NextDownloadTask();
        }

        /// <summary>
        /// Reads three JSON files from the config folder. If the helper returns null, the
        /// dictionaries stay empty and _connectionConfig stays null; nothing throws.
        /// </summary>
        private void LoadConfig()
        {
            List<CategoryCode> categoryList =
                JsonHelper.LoadConfig<List<CategoryCode>>(Path.Combine(GetConfigPath(), CategoryCodeName));
            categoryList?.ForEach(category =>
            {
                if (!_categoryCodeDict.ContainsKey(category.name))
                {
                    _categoryCodeDict.Add(category.name, category);
                }
            });

            // CategoryPathCode.json and ConnectionConfig.json are keyed at the top level by the
            // build type string, so only the current build's section is loaded.
            string buildTypeStr = RunEnvironment.Instance.BuildTypeStr;
            JObject categoryPathObject = JsonHelper.ParseConfig(Path.Combine(GetConfigPath(), CategoryPathCodeName));
            Dictionary<string, string> categoryPathDict =
                categoryPathObject?[buildTypeStr]?.ToObject<Dictionary<string, string>>();
            if (categoryPathDict != null)
            {
                foreach (var p in categoryPathDict)
                {
                    _categoryCodePathDict[p.Key] = p.Value;
                }
            }

            JObject connectionConfigObject =
                JsonHelper.ParseConfig(Path.Combine(GetConfigPath(), ConnectionConfigName));
            if (connectionConfigObject != null)
            {
                _connectionConfig = connectionConfigObject[buildTypeStr]?.ToObject<ConnectionConfig>();
            }
        }

        private string GetConfigPath()
        {
            return Path.Combine(Application.streamingAssetsPath, ConfigPath);
        }

        /// <summary>
        /// path replaces categoryPaths only when it is non-empty, so a value already on searchArgs
        /// survives otherwise. The value must be a key of the path table to affect the filter.
        /// </summary>
        public void Search3DPPT(SearchArgs searchArgs, string path = null)
        {
            if (searchArgs != null)
            {
                searchArgs.category = "3DPPT";
                if (!string.IsNullOrEmpty(path))
                {
                    searchArgs.categoryPaths = path;
                }
            }

            SearchResources(searchArgs);
        }

        public void SearchVideo(SearchArgs searchArgs)
        {
            // Overwrites any category the caller set. If the key is missing from
            // CategoryCode.json, no category clause is added and the search covers all types.
            if (searchArgs != null) searchArgs.category = "视频";
            SearchResources(searchArgs);
        }

        public void SearchImage(SearchArgs searchArgs)
        {
            // Same pattern as SearchVideo, with a different category key.
            if (searchArgs != null) searchArgs.category = "图片";
            SearchResources(searchArgs);
        }

        public void Search3DAsset(SearchArgs searchArgs)
        {
            // Same pattern again; the key must match a name in CategoryCode.json.
            if (searchArgs != null) searchArgs.category = "3D半成品";
            SearchResources(searchArgs);
        }

        public void SearchResources(SearchArgs searchArgs)
        {
            // With no connection config the request is neither sent nor queued, and its callback
            // never runs.
            if (searchArgs == null || _connectionConfig == null) return;

            // The filter is built step by step. With Id X, a category whose entry has res_type R
            // and code C, and moreFilter identifiers ["a"], it becomes "coverages eq 'X' and
            // (lc_status eq 'ONLINE') and (res_type eq 'R' and category_codes eq 'C') and
            // (identifier eq 'a')".
            if (NetMonitorSingleton.Instance.HasNetwork && IsLogined)
            {
                ResourcesSearchPostData resourcesSearchPostData = new ResourcesSearchPostData()
                {
                    filter = $"coverages eq '{_connectionConfig.Id}' and (lc_status eq 'ONLINE')",
                    notFilter = searchArgs.notFilter?.GetFilter() ?? "",
                    language = searchArgs.language ?? "zh-cn",
                    limit = searchArgs.limit,
                    offset = searchArgs.offset,
                    order = searchArgs.order ?? "lc_create_time desc",
                    result = searchArgs.result ?? "pager",
                    select = searchArgs.select ?? "TI,LC,EDU,CG,CR"
                };

                // 类型
                if (!string.IsNullOrEmpty(searchArgs.category) && _categoryCodeDict.ContainsKey(searchArgs.category))
                {
                    CategoryCode personalResCategoryCode = _categoryCodeDict[searchArgs.category];
                    resourcesSearchPostData.filter +=
                        $" and (res_type eq '{personalResCategoryCode.res_type}' and category_codes eq '{personalResCategoryCode.code}')";
                }

                // 路径
                if (!string.IsNullOrEmpty(searchArgs.categoryPaths) &&
                    _categoryCodePathDict.ContainsKey(searchArgs.categoryPaths))
                {
                    resourcesSearchPostData.filter +=
                        $" and category_paths eq '{_categoryCodePathDict[searchArgs.categoryPaths]}'";
                }

                // 其他过滤
                string moreFilter = searchArgs.moreFilter?.GetFilter();
                // The parentheses keep an OR-joined identifier list grouped under the preceding
                // AND clauses.
                if (!string.IsNullOrEmpty(moreFilter))
                {
                    resourcesSearchPostData.filter += $" and ({moreFilter})";
                }

                RequestHttp(searchArgs, resourcesSearchPostData);
            }
            else
            {
                // SearchArgs does not override Equals, so this is a reference check. The same
                // object is queued only once, but a separate copy with equal values is queued
                // again.
                if (!_waitSearchList.Contains(searchArgs))
                {
                    _waitSearchList.Add(searchArgs);
                }
            }
        }

        /// <summary>
        /// The signature header is computed for POST over the same host and url that are then
        /// requested, with the sign-in's scheme (UC_SCHEME of HelperNetUrl.ini, else https). The
        /// callback always runs, with a null result on failure.
        /// </summary>
        private void RequestHttp(SearchArgs searchArgs, ResourcesSearchPostData postData)
        {
            if (searchArgs == null || postData == null || _connectionConfig == null) return;

            // host and url feed both the signature and the request address, so they must stay
            // identical between the two.
            string host = _connectionConfig.SearchHost;
            string url = _connectionConfig.SearchUrl;
            string header = LoginModule.Instance.GetLoginSHeader(_loginData, BestHTTP.HTTPMethods.Post, url, host);
            NDHttpRequest request = new NDHttpRequest(new Uri((global::PriviZo.Network.UrlManager.TryGetSetting("UC_SCHEME", out string scheme) ? scheme : "https://") + host + url))
            {
                MethodType = HTTPModule.HTTPMethods.Post,
                RawData = Encoding.UTF8.GetBytes(postData.ToString()),
                callback = (originalRequest, response) =>
                {
                    SearchResult searchResult = null;
                    // success reflects only the transport state Finished. A finished request whose
                    // body fails to parse still leaves success true and passes a null result.
                    searchArgs.success = originalRequest.State == HTTPModule.HTTPRequestStates.Finished;
                    // A missing response body becomes an empty string, so the log and parse steps
                    // never see null.
                    string content = response?.Data != null
                        ? Encoding.UTF8.GetString(response.Data)
                        : string.Empty;
                    if (searchArgs.success)
                    {
                        try
                        {
                            searchResult = JsonConvert.DeserializeObject<SearchResult>(content);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError($"{GetType()} SearchResources DeserializeObject Error: {content} {e}");
                        }
                    }
                    else
                    {
                        LogHelper.LogError($"{GetType()} SearchResources Fail: {content}");
                    }

                    searchArgs.callback?.Invoke(searchArgs, searchResult);
                }
            };

            // The Authorization value is the signature header built above from the sign-in data.
            request.SetHeader("Accept", "application/json");
            request.SetHeader("Content-Type", "application/json");
            request.SetHeader("Authorization", header);
            request.Send();
        }

        /// <summary>
        /// Returns null when filePath is empty or when no URL exists for the platform. data is read
        /// for its identifier only after the URL check passes, so null data also yields null.
        /// </summary>
        public DownloadArgs GetDownloadArgs(string filePath, ResourceData data, string platform = "source")
        {
            DownloadArgs downloadArgs = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                string url = GetResourceUrl(data, platform);

                if (!string.IsNullOrEmpty(url))
                {
                    downloadArgs = new DownloadArgs()
                    {
                        identifier = data.identifier,
                        url = url,
                        savePath = filePath
                    };
                }
            }

            return downloadArgs;
        }

        /// <summary>
        /// Looks up techInfo by platform key and substitutes the download host for the placeholder.
        /// For example, "${ref-path}/a.zip" with DownloadHost "D" gives "D/a.zip". Returns null for
        /// null data, a missing platform or no connection config.
        /// </summary>
        public string GetResourceUrl(ResourceData data, string platform = "source")
        {
            string url = null;
            if (data?.techInfo != null && data.techInfo.ContainsKey(platform) && _connectionConfig != null)
            {
                url = data.techInfo[platform].location;
                url = url.Replace("${ref-path}", _connectionConfig.DownloadHost);
            }

            return url;
        }

        /// <summary>
        /// Returns true when a download is needed, meaning the local file is missing or its length
        /// differs from the recorded size. Missing inputs or an unknown platform give false.
        /// </summary>
        public bool HasLatestRes(string filePath, ResourceData resData, string platform = "source")
        {
            bool isNeedUpdate = false;
            if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(platform) &&
                resData?.techInfo != null && resData.techInfo.ContainsKey(platform))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // Only the length is compared, so a file of the right size counts as current
                // whatever its content.
                isNeedUpdate = !fileInfo.Exists || fileInfo.Length != resData.techInfo[platform].size;
            }

            return isNeedUpdate;
        }

        /// <summary>
        /// Returns false for incomplete args, no connection config, or a reused request that has
        /// failed more than five times. Otherwise returns true, whether the download finishes at
        /// once, starts or waits.
        /// </summary>
        public bool CreateDownload(DownloadArgs downloadArgs, bool ignoreDownloaded = false)
        {
            if (string.IsNullOrEmpty(downloadArgs?.identifier) ||
                string.IsNullOrEmpty(downloadArgs.url) ||
                string.IsNullOrEmpty(downloadArgs.savePath) ||
                _connectionConfig == null)
                return false;

            if (downloadArgs.DownloadRequest == null)
            {
                downloadArgs.DownloadRequest = new DownloadRequest(downloadArgs);
                // Removing before adding keeps a single subscription even if these args were
                // registered before.
                downloadArgs.OnDownloadCompleted -= OnDownloadCompletedEvent;
                downloadArgs.OnDownloadCompleted += OnDownloadCompletedEvent;
            }
            else
            {
                if (downloadArgs.DownloadRequest.ErrorCount > MaxDownloadCount)
                {
                    return false;
                }
            }

            if (ignoreDownloaded)
            {
                downloadArgs.downloaded = 0;
            }

            // A request that is already finished is not restarted. Its completion is reported
            // right away, and the manager's own handler runs to free the slot and start waiting
            // work.
            if (downloadArgs.DownloadRequest.IsFinished())
            {
                downloadArgs.OnDownloadCompleted?.Invoke(downloadArgs);
                OnDownloadCompletedEvent(downloadArgs);
            }
            else
            {
                StartDownload(downloadArgs);
            }

            return true;
        }

        /// <summary>
        /// Aborts the request and removes it from both lists. A stopped download does not pull the
        /// next one from the waiting list.
        /// </summary>
        public void StopDownload(DownloadArgs downloadArgs)
        {
            if (downloadArgs == null) return;

            downloadArgs.DownloadRequest?.Abort();
            if (_downloadingList.Contains(downloadArgs))
            {
                _downloadingList.Remove(downloadArgs);
            }

            if (_waitDownloadList.Contains(downloadArgs))
            {
                _waitDownloadList.Remove(downloadArgs);
            }
        }

        /// <summary>
        /// An entry already in _downloadingList may restart even at the cap, which is how
        /// OnNetChangedEvent resumes active downloads. A new entry starts only with network and
        /// fewer than five active; otherwise it waits.
        /// </summary>
        private void StartDownload(DownloadArgs downloadArgs)
        {
            // Args without a request cannot start, so they are also removed from the active list
            // to free their slot.
            if (downloadArgs?.DownloadRequest == null)
            {
                if (_downloadingList.Contains(downloadArgs))
                {
                    _downloadingList.Remove(downloadArgs);
                }

                return;
            }

            if (NetMonitorSingleton.Instance.HasNetwork &&
                (_downloadingList.Contains(downloadArgs) || _downloadingList.Count < MaxDownloadCount))
            {
                if (!_downloadingList.Contains(downloadArgs))
                {
                    _downloadingList.Add(downloadArgs);
                }

                downloadArgs.DownloadRequest.Start();
            }
            else
            {
                if (!_waitDownloadList.Contains(downloadArgs))
                {
                    _waitDownloadList.Add(downloadArgs);
                }
            }
        }

        /// <summary>
        /// The handler detaches itself and frees the slot. Waiting work starts here only with
        /// network; otherwise OnNetChangedEvent resumes it later.
        /// </summary>
        private void OnDownloadCompletedEvent(DownloadArgs downloadArgs)
        {
            downloadArgs.OnDownloadCompleted -= OnDownloadCompletedEvent;
            _downloadingList.Remove(downloadArgs);

            if (NetMonitorSingleton.Instance.HasNetwork)
            {
                NextDownloadTask();
            }
        }

        /// <summary>
        /// Fills free slots from the front of the waiting list. With 3 active and 4 waiting,
        /// remainCount = min(5 - 3, 4) = 2, so the first two are started. With 5 active or nothing
        /// waiting, nothing happens.
        /// </summary>
        private void NextDownloadTask()
        {
            int remainCount = MaxDownloadCount - _downloadingList.Count;
            remainCount = Math.Min(remainCount, _waitDownloadList.Count);
            if (remainCount > 0)
            {
                IEnumerable<DownloadArgs> range = _waitDownloadList.Take(remainCount);
                foreach (DownloadArgs downloadArgs in range)
                {
                    StartDownload(downloadArgs);
                }

                // Removal happens after the loop because changing _waitDownloadList while Take
                // enumerates it would invalidate the enumeration.
                _waitDownloadList.RemoveRange(0, remainCount);
            }
        }
    }

    /// <summary>
    /// One search item. The JsonProperty names map the reply's snake_case keys, and techInfo is
    /// keyed by platform, such as "source".
    /// </summary>
    public class ResourceData
    {
        public string title;
        public string identifier;
        public List<string> tags;

        [JsonProperty(PropertyName = "tech_info")]
        public Dictionary<string, TechInfo> techInfo;

        [JsonProperty(PropertyName = "global_title")]
        public Dictionary<string, string> globalTitle;

        [JsonProperty(PropertyName = "life_cycle")]
        public LifeCycle lifeCycle;
    }

    public class TechInfo
    {
        public string format { get; set; }
        /// <summary>
        /// HasLatestRes compares this value with FileInfo.Length to decide whether a download is
        /// needed.
        /// </summary>
        public int size { get; set; }
        public string location { get; set; }
    }

    public class LifeCycle
    {
        public string version { get; set; }
        public string status { get; set; }
        public string enable { get; set; }
        public string creator { get; set; }
        public string publisher { get; set; }
        public string provider { get; set; }

        [JsonProperty(PropertyName = "provider_source")]
        public string providerSource { get; set; }

        [JsonProperty(PropertyName = "provider_mode")]
        public string providerMode { get; set; }

        [JsonProperty(PropertyName = "create_time")]
        public string createTime { get; set; }

        [JsonProperty(PropertyName = "last_update")]
        public string lastUpdate { get; set; }
    }

    /// <summary>
    /// Search request body. RequestHttp sends the ToString output as UTF-8, so ToString must keep
    /// returning the JSON form.
    /// </summary>
    public class ResourcesSearchPostData
    {
        public string filter;

        [JsonProperty(PropertyName = "not_filter")]
        public string notFilter;

        public string language;
        public int limit;
        public int offset;
        public string order;
        public string result;
        public string select;

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
