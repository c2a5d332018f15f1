/*
 * Lazily created singleton that sends the scene service's HTTP requests. The constructor reads the
 * host for the current build environment from a JSON config under the streaming assets folder.
 * Each public method only builds a path and query, with $offset, $limit and $count=true for the
 * paged lists, and hands it to Request. Request sets the JSON headers and the app id header,
 * attaches an optional body, and reports a success flag and the response text to the callback.
 */
using HTTPModule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// 服务器管理器类
    /// </summary>
    public class ServerManager
    {
        private const string TaldanexAppId = "YOUR_TALDANEX_APP_ID";

        private static readonly object Locker = new object();
        private static ServerManager _instance;
        public static ServerManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ServerManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Used unless the connection config loads. A loaded config replaces it even when it has no
        /// host for the environment.
        /// </summary>
        private string _host = "http://scene-service.example";
        private string _configPath = "Config/ConfigServer/ConnectionConfig.json";

        private ServerManager()
        {
            LoadConfig();
        }

        private void LoadConfig()
        {
            var jObject = JsonHelper.ParseConfig(Path.Combine(Application.streamingAssetsPath, _configPath));
            if (jObject != null)
            {
                var env = RunEnvironment.Instance.BuildTypeStr;
                // The host is read from the config entry named by the build type string. A missing
                // entry leaves _host null, after which every Request fails at once.
                _host = jObject[env]?["Host"]?.ToString();
            }
            if (string.IsNullOrEmpty(_host))
            {
                LogHelper.LogError($"{GetType()} LoadConfig error");
            }
        }

        /// <summary>
        /// 增加使用次数
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="times"></param>
        /// <param name="callback"></param>
        public void AddSceneUsedTimes(string sceneId, int times = 1, Action<bool, string> callback = null)
        {
            // Posts a JSON body with the increment under count. The callback is optional.
            var data = new JObject
            {
                ["count"] = times
            };
            Request(_host, $"/v0.1/visitor/sences/{sceneId}/used_times", HTTPMethods.Post, data, callback);
        }

        /// <summary>
        /// 获取使用次数
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="callback"></param>
        public void GetSceneUsedTimes(int offset, int limit, Action<bool, string> callback)
        {
            string url = $"/v0.1/visitor/sences/used_times?$count=true&$offset={offset}&$limit={limit}";
            Request(_host, url, HTTPMethods.Get, null, callback);
        }

        /// <summary>
        /// 获取最新场景列表
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="version"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="callback"></param>
        public void GetLatestScene(long timestamp, int version, int offset, int limit, Action<bool, string> callback)
        {
            string url;
            if (timestamp > 0)
            {
                // A positive timestamp adds an update_time filter. SceneDataManager passes 0, so
                // it gets the full list.
                url = $"/v0.1/visitor/sences?order_by=1&update_time={timestamp}&version={version}&$count=true&$offset={offset}&$limit={limit}";
            }
            else
            {
                url = $"/v0.1/visitor/sences?order_by=1&version={version}&$count=true&$offset={offset}&$limit={limit}";
            }
            Request(_host, url, HTTPMethods.Get, null, callback);
        }

        /// <summary>
        /// 获取最新主题列表
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="version"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <param name="callback"></param>
        public void GetLatestTheme(long timestamp, int version, int offset, int limit, Action<bool, string> callback)
        {
            string url;
            if (timestamp > 0)
            {
                // Built the same way as the scene list, against the themes path.
                url = $"/v0.1/visitor/themes?order_by=1&update_time={timestamp}&version={version}&$count=true&$offset={offset}&$limit={limit}";
            }
            else
            {
                url = $"/v0.1/visitor/themes?order_by=1&version={version}&$count=true&$offset={offset}&$limit={limit}";
            }
            Request(_host, url, HTTPMethods.Get, null, callback);
        }

        /// <summary>
        /// 获取最新的标签列表
        /// </summary>
        /// <param name="version"></param>
        /// <param name="callback"></param>
        public void GetLatestLabels(int version, Action<bool, string> callback)
        {
            Request(_host, $"/v0.1/visitor/labels/versions/{version}", HTTPMethods.Get, null, callback);
        }

        /// <summary>
        /// 获取内页动效配置
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="callback"></param>
        public void GetDisplayTemplateConfig(string guid, Action<bool, string> callback)
        {
            // Both configuration requests use version 1 for the given guid.
            var version = 1;
            var url = $"/v0.1/visitor/templates/{guid}/versions/{version}";
            Request(_host, url, HTTPMethods.Get, null, callback);
        }

        /// <summary>
        /// 获取转场动效配置
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="callback"></param>
        public void GetTransitionConfig(string guid, Action<bool, string> callback)
        {
            var version = 1;
            var url = $"/v0.1/visitor/transitions/{guid}/versions/{version}";
            Request(_host, url, HTTPMethods.Get, null, callback);
        }

        private void Request(string host, string url, HTTPMethods methods, object data, Action<bool, string> callback)
        {
            // An empty host or URL reports (false, null) right away, without sending anything.
            if (!string.IsNullOrEmpty(host) && !string.IsNullOrEmpty(url))
            {
                var request = new NDHttpRequest(new Uri(host + url));
                request.SetHeader("Accept", "application/json");
                request.SetHeader("Content-Type", "application/json");
                request.SetHeader("taldanex-app-id", TaldanexAppId);
                request.MethodType = methods;
                if (data != null)
                {
                    var dataStr = string.Empty;
                    // A non-string body is serialized with Json.NET. When serialization fails, the
                    // error is logged and no body is sent.
                    if (data is string)
                    {
                        dataStr = data.ToString();
                    }
                    else
                    {
                        try
                        {
                            dataStr = JsonConvert.SerializeObject(data);
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }
                    }

                    if (!string.IsNullOrEmpty(dataStr))
                    {
                        request.RawData = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
                    }
                }
                request.callback = (originalRequest, response) =>
                {
                    // Success only means the request reached the Finished state; the HTTP status
                    // code is not checked. An empty response body gives an empty string.
                    var isSuccess = originalRequest.State == HTTPRequestStates.Finished;
                    var str = response?.Data != null ? Encoding.UTF8.GetString(response.Data) : string.Empty;
                    callback?.Invoke(isSuccess, str);
                };
                request.Send();
            }
            else
            {
                callback?.Invoke(false, null);
            }
        }
    }
}
