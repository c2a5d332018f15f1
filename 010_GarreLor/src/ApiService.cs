/*
 * Sends HTTP GET requests and file downloads through two singletons, NDHttpManager for requests
 * and NDCSModule for downloads, and reports each outcome through a callback rather than a return
 * value. A GET response is turned into text by GetResponseData, which asks HttpError whether the
 * request failed. That text is then handed back either raw or parsed from JSON into the requested
 * type. Downloads write to a local path, feed byte deltas to NetSpeedCalculate, and push progress
 * into DownloadQueueMgr while the transfer runs. They mark the task complete once the file is on
 * disk.
 */
using HTTPModule;
using System;
using System.IO;
using UnityEngine;
using HTTPClient.Module;
using Newtonsoft.Json.Linq;

namespace GarreLor
{
    internal class ApiService 
    {
        /// <summary>
        /// Read-only access to the shared NDCSModule instance that DownloadFromCS uses.
        /// </summary>
        public static HTTPClient.Module.NDCSModule M_CsModule { get { return m_CsModule; } }

        private int _fiddlerPort;

        //缓存存放地址
        public static string TempPath = Application.persistentDataPath + "/Temp/";
        private static readonly int ConnectTimeout = 60;
        /// <summary>
        /// Unlike the fixed 60-second connect timeout above, this per-request timeout is public and
        /// mutable, so changing it affects every later SendGetRequest.
        /// </summary>
        public static int RequestTimeout = 60;



        /// <summary>
        /// Captured once when the class is first used, so every download goes through the same
        /// module instance.
        /// </summary>
        private static HTTPClient.Module.NDCSModule m_CsModule = HTTPClient.Module.NDCSModule.Instance;


        /// <summary>
        /// API 初始化
        /// </summary>
        /// <param name="fiddlerPort">Fiddler代理端口</param>
        public ApiService(int fiddlerPort = 0)
        {
            _fiddlerPort = fiddlerPort;
        }

        /// <summary>
        /// DownloadFromCS passes an empty string on success and a non-empty message on failure,
        /// timeout or interruption.
        /// </summary>
        public delegate void HttpDownloadRequestFinished(string ErrorMsg);

        public delegate void HttpRequestFinished<T>(T callback);

        public delegate void Progress(float progress);

        /// <summary>
        /// 通用GET
        /// </summary>
        public static void SendGetRequest<T>(Uri uri, HttpRequestFinished<T> finished) where T : class
        {
            // A null or empty URI completes at once with null instead of sending anything, so
            // callers always get exactly one callback.
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                MyDebug.Log("Http request url is Empty", LogType.WARRNING);
                finished(null);
                return;
            }

            HTTPMethods httpMethod = HTTPMethods.Get;
            NDHttpManager nDHttpManager = NDHttpManager.Instance;

            // The callback runs when the request ends; a null response means no reply arrived, and
            // the caller receives null.
            var request = new NDHttpRequest(uri, httpMethod, true, false, (originalRequest, reponse) =>
             {
                 if (null != reponse)
                 {
                     string resText = GetResponseData(originalRequest, reponse);
                     // For T = string the raw body is returned unparsed, including the empty
                     // string that GetResponseData yields on an HTTP error.
                     if (typeof(T) == typeof(string))
                     {
                         T result = (T)Convert.ChangeType(resText, typeof(T));
                         finished(result);
                     }
                     else
                     {
                         // A JSON parse failure is logged with the URL and body text, and the
                         // caller then receives null rather than an exception.
                         T result = null;
                         try
                         {
                             result = JsonTool.FromJson<T>(resText);
                         }
                         catch (Exception e)
                         {
                             MyDebug.Log("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text: [[[" + resText + "]]]", LogType.WARRNING);
                         }
                         finished(result);
                     }
                 }
                 else
                 {
                     MyDebug.Log(("NDHttpRequest callback is null，uri: ") + originalRequest.uri, LogType.WARRNING);
                     finished(null);
                 }
             });


            // Headers and both timeouts must be set before SendRequest hands the request to the
            // manager.
            request.SetHeader("Accept", "application/json");
            request.SetHeader("Content-Type", "application/json");
            request.ConnectTimeOut = TimeSpan.FromSeconds(ConnectTimeout); ;
            request.TimeOut = TimeSpan.FromSeconds(RequestTimeout);

            nDHttpManager.SendRequest(request);
        }

        /// <summary>
        /// 通用return HttpDownloadRequest
        /// </summary>
        public static NDCsHttpRequest DownloadFromCS(DownloadInfo info, HttpDownloadRequestFinished finished, string localPath)
        {
            Uri uri = new Uri(info.Url);

            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                var error = "url is Empty";
                finished(error);
                return null;
            }
            // Set on success so that any progress callback arriving after completion is ignored
            // and cannot overwrite the final 1.0 progress.
            bool isDwonloadDone = false;

            // These form a running delta: if progress reports 1000 and then 2500 bytes, numBytes
            // becomes 1500, and that is what the speed meter receives.
            int oldBytes = 0;
            int newBytes = 0;
            int numBytes = 0;//已下载字节数 = 新字节数 - 旧字节数
            NDCsHttpRequest csDownloadRequest = new NDCsHttpRequest();
                // The lambdas capture the csDownloadRequest variable itself, so the success
                // handler's ClearCache acts on the request returned here, not the placeholder
                // created above. TempPath is passed as the module's cache location.
                csDownloadRequest = m_CsModule.Download
                (
                    localPath,
                    uri,
                     (originalRequest, response) =>
                    {
                        if (response != null)
                        {
                            if (response.IsSuccess)
                            {
                                // Completion reads the file size from disk and reports it as both
                                // done and total for the batch.
                                isDwonloadDone = true;

                                //下载得到的文件大小
                                FileInfo fi = new FileInfo(localPath);
                                // An empty message tells the caller the download succeeded.
                                string newPath = "";
                                finished(newPath);


                                //删除已完成任务的缓存资源，卸载S3Downloader释放物理空间，Unity内存泄漏问题的之一
                                csDownloadRequest.ClearCache();

                                // SetTaskProgress fills taskItem, which the two following batch
                                // and listener updates then use.
                                TaskItem taskItem = null;

                                DownloadQueueMgr.Instance.SetTaskProgress(info.TaskID, 1.0f, out taskItem);
                                DownloadQueueMgr.Instance.UpdateBatchProgress(info.TaskID, info.Id, fi.Length, fi.Length, taskItem);
                                DownloadQueueMgr.Instance.UpdateAddListener(info.TaskID, taskItem);
                            }
                            else
                            {
                                MyDebug.Log("此Url有问题：" + uri,LogType.ERROR);
                                finished("下载请求出错，错误代码：" + response.StatusCode);
                            }
                        }
                        else
                        {
                            string fin = "下载请求超时，回调为空";
                            finished(fin);
                        }
                    },
                    (request, downloaded, downloadLength) =>
                    {
                        if (isDwonloadDone)
                        {
                            return;
                        }

                        TaskItem taskItem = null;

                        // The task's percentage is updated only while the download is partly done.
                        // At 1234 of 5000 bytes the ratio is 0.2468, which rounds to 0.25. The
                        // batch update below still runs for other values, in which case taskItem
                        // stays null.
                        if (downloaded >= 0 && downloaded < downloadLength)
                        {
                            newBytes = downloaded;
                            numBytes = newBytes - oldBytes;
                            oldBytes = newBytes;

                            NetSpeedCalculate.Instance.GetNetSize(numBytes);

                            float progress = Math.Min((float)downloaded / (float)downloadLength, 1f);
                            progress = (float)Math.Round(progress, 2);
                            DownloadQueueMgr.Instance.SetTaskProgress(info.TaskID, progress, out taskItem);
                        }

                        DownloadQueueMgr.Instance.UpdateBatchProgress(info.TaskID, info.Id, downloaded, downloadLength, taskItem);
                        DownloadQueueMgr.Instance.UpdateAddListener(info.TaskID, taskItem);
                    },
                    (request) =>
                    {
                        // An interrupted download reports a non-empty message through the same
                        // callback as a failure.
                        string fin = "下载任务中断";
                        finished(fin);
                    },
                    true,
                    TempPath
                );
            return csDownloadRequest;
        }

        /// <summary>
        /// 解析响应结果，如果没成功，或者exception则返回“”
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        private static string GetResponseData(NDHttpRequest request, NDHttpResponse response)
        {
            // Any non-empty error from HttpError collapses the result to an empty string, so
            // callers cannot tell a failed request from an empty body.
            var httpError = HttpError(request);
            string result = "";
            if (!string.IsNullOrEmpty(httpError))
            {
                result = "";
            }
            else
            {
                result = response.DataAsText;
            }

            return result;
        }

        /// <summary>
        /// Returns the directory part of a file path, for example the folder that holds a download
        /// target.
        /// </summary>
        private static string GetFloderPath(string filePath)
        {
            FileInfo fi = new FileInfo(filePath);
            return fi.DirectoryName;
        }

        /// <summary>
        /// Builds a message for a failed request, checked in order: no response with an exception,
        /// no response at all, then a non-success status. An empty result means success. Any
        /// non-empty result is also logged as an error.
        /// </summary>
        private static string HttpError(NDHttpRequest request)
        {
            string error = string.Empty;
            if (request.response == null)
            {
                if (request.Exception != null)
                    error = request.Exception.Message + ", url:" + request.CurrentUri;
                else
                    error = "service error, url:" + request.CurrentUri;
            }
            else if (!request.response.IsSuccess)
            {
                error = "error code :" + request.response.StatusCode + ", message : " + request.response.Message + ", url:" + request.CurrentUri;
            }

            if (!string.IsNullOrEmpty(error))
                MyDebug.Log("HttpError!!! , Msg:" + error,LogType.ERROR);

            return error;
        }
    }
}
