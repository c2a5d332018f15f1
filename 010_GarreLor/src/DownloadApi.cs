/*
 * Builds request URLs against a host supplied by the caller and fetches download metadata through
 * ApiService.SendGetRequest. Results come back through the finished callbacks. A single resource
 * is looked up in NetResInfoMgr's cache first and stored there after a fetch. A batch of models is
 * sent as one keyed query, without caching.
 */
using System;
using System.Collections.Generic;

namespace GarreLor
{
    internal class DownloadApi 
    {
        /// <summary>
        /// Prefixed to every request path. A host without a scheme still produces a request, after
        /// a logged warning.
        /// </summary>
        public string ServerHost;//webService 地址 由外部传入

        public DownloadApi(string serverHost, int fiddlerPort = 0)
        {
            ServerHost = serverHost;
        }

        /// <summary>
        /// 根据ResourceId(从QueryApi返回的json里提取的Id作为ResourceId)来获取该资源的所有可下载信息
        /// </summary>
        /// <returns></returns>
        public void GetDownloadInfo(string resourceId, GetDownloadInfoFinished finished = null)
        {
            // An empty id completes at once with a null body and an error message.
            if (String.IsNullOrEmpty(resourceId))
            {
                if (finished != null)
                {
                    finished(null, "resourceId为空");
                }
                return;
            }
            // A cache hit answers without any network call.
            if(NetResInfoMgr.Instance.FindResourceInfo(resourceId)!=null)
            {
                if (finished != null)
                {
                    finished(NetResInfoMgr.Instance.FindResourceInfo(resourceId), "");
                }
                return;
            }

            // For resourceId "42" the path is "/v0.6/assets/42?include=LC,TI", appended directly
            // to ServerHost.
            string urlPath = String.Format("/v0.6/assets/{0}?include=LC,TI", resourceId);

            Uri uri = GetCorrectUri(ServerHost, urlPath);

            if (uri != null)
            {
                // The response is cached and forwarded only when a finished callback was given,
                // and it may be null if the request or parse failed.
                ApiService.SendGetRequest<DownloadBody>(uri, info =>
                {
                    if (finished != null)
                    {
                        NetResInfoMgr.Instance.AddNetInfo(resourceId, info);
                        finished(info, "");
                    }
                });
            }
            else
            {
                // A URI that could not be built yields an empty DownloadBody, not null, together
                // with an error message.
                if (finished != null)
                {
                    DownloadBody info = new DownloadBody();
                    finished(info, "请求有错误");
                }
            }
        }

        /// <summary>
        /// 返回实例化的DownlaodInfo
        /// </summary>
        /// <param name="models"></param>
        /// <param name="finished"></param>
        /// <returns></returns>
        public void GetDownloadInfos(List<DownloadModel> models, GetDownloadInfosFinished finished = null, Action<string> onError = null)
        {
            if (models == null || models.Count==0)
            {
                if (finished != null)
                {
                    finished(null, "models为空");
                }
                return;
            }

            // Models with no category are set to NONE in place, so the caller's objects are
            // changed.
            string _keys = "";
            foreach (var item in models)
            {
                if (String.IsNullOrEmpty(item.VrLifeCategory))
                {
                    item.VrLifeCategory = FileCategory.NONE.ToString();
                }

                // Each key is id|category| followed by a comma. Models ("a","X") and ("b","") give
                // "a|X|,b|NONE|,", trailing comma included.
                _keys +=item.ResourceId + "|" + item.VrLifeCategory + "|,";
            }
            try
            { 
                string urlPath = string.Format("/v1.0/general/resources_specs?keys={0}", _keys);
                // Only exceptions raised while building the Uri reach onError. Request or parse
                // failures arrive through finished as a null list.
                ApiService.SendGetRequest<List<DownloadBody>>(new Uri(ServerHost + urlPath), infos =>
                {
                    if (finished != null)
                    {
                        finished(infos, "");
                    }
                });
            }
            catch (Exception e)
            {
                if (onError != null)
                {
                    onError(e.Message);
                }
            }

        }

        /// <summary>
        /// Config, introduction-image and source files map to CROSS. Every other category keeps the
        /// platform passed in.
        /// </summary>
        private string GetPlatformByCategory(string platform, string vrLifeCategory)
        {
            string plat = "";
            //PRJ-1204，判断，下载Config文件时平台为CROSS，因为工程文件和图片没做平台区分
            if (vrLifeCategory == FileCategory.CONFIG_FILE.ToString() ||
                vrLifeCategory == FileCategory.INTRODUCTION_IMAGE.ToString() ||
                    vrLifeCategory == FileCategory.SOURCE_FILE.ToString())
            {
                plat = Platform.CROSS.ToString();
            }
            else //通用接口下载，添加Android or IOS 平台请求
            {
                plat = platform;
            }
            return plat;
        }
        /// <summary>
        /// 解析地址
        /// </summary>
        /// <param name="ServerHost"></param>
        /// <param name="urlPath"></param>
        /// <returns></returns>
        private Uri GetCorrectUri(string ServerHost, string urlPath)
        {
            // Returns null for an empty host or path, or when the combined string is not a valid
            // absolute URI.
            Uri uri = null;
            if (string.IsNullOrEmpty(ServerHost) || string.IsNullOrEmpty(urlPath))
            {
                MyDebug.Log("传入的地址为空");
                uri = null;
                return uri;
            }
            try
            {
                // Both branches build the same URI. The branch only decides whether a missing
                // scheme is logged first.
                if (ServerHost.StartsWith("http://", StringComparison.Ordinal) ||
                    ServerHost.StartsWith("https://", StringComparison.Ordinal))
                {
                    uri = new Uri(ServerHost + urlPath);
                }
                else
                {
                    MyDebug.Log("不是以http:// ， https:// 开头的地址");
                    uri = new Uri(ServerHost + urlPath);
                }
            }
            catch (Exception e)
            {
                // Uri's constructor throws on malformed or relative strings, so it is caught here
                // and turned into a null result.
                MyDebug.Log(e.Message,LogType.WARRNING);
                uri = null;
                return uri;
            }
            return uri;
        }
    }
}
