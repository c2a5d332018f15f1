/*
 * Wraps the HTTP module into callback-style JSON helpers for GET, POST, PUT and DELETE, plus a
 * chunked file upload through the CS module. Each sender checks the URI and builds a request whose
 * completion delegate turns the response into text through GetResponseData. When T is string that
 * text is passed straight through; otherwise it is parsed as JSON into T, and the result, or null
 * on any failure, goes to the caller's callback. Timeouts come from shared static fields, so a
 * change to RequestTimeout affects every request built afterwards. GetResponseData relies on
 * HttpError, which logs the request's final state and returns a message whose presence makes the
 * body be treated as empty.
 */
using HTTPModule;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using HTTPClient.Module;

namespace ResTransfer.Common.HttpClient
{
    /// <summary>
    /// http交互
    /// </summary>
    class HttpClientAdapt
    {
        /// <summary>
        /// Connect timeout in seconds, converted to a TimeSpan on every request these helpers
        /// build.
        /// </summary>
        private static int ConnectTimeout = 20;
        /// <summary>
        /// Overall request timeout in seconds; it is public and static, so a change made anywhere
        /// applies to all requests built afterwards but not to ones already sent.
        /// </summary>
        public static int RequestTimeout = 60;

        /// <summary>
        /// Singleton CS module captured once at class initialization; UploadToCS hands all chunking
        /// and transfer work to it along with m_FileChunkSize (20 * 1024 * 1024 = 20,971,520 bytes
        /// per chunk).
        /// </summary>
        private static NDCSModule m_CsModule = HTTPClient.Module.NDCSModule.Instance;
        /// <summary>
        /// 分片大小，每个分片20M
        /// </summary>
        private static int m_FileChunkSize = 20 * 1024 * 1024;

        /// <summary>
        /// Completion callback type. The argument is the parsed result, or null when the URI is
        /// invalid, the response object is missing, JSON parsing throws, or an upload is
        /// interrupted.
        /// </summary>
        public delegate void HttpRequestFinished<T>(T callback);

        /// <summary>
        /// Progress callback; the values passed are fractions in the range 0 to 1.
        /// </summary>
        public delegate void Progress(float progress);

        /// <summary>
        /// GET请求
        /// </summary>
        /// <param name="uri">地址</param>
        public static void SendGetRequest<T>(Uri uri, HttpRequestFinished<T> finished) where T : class
        {
            // An invalid URI short-circuits before any request exists, and the callback runs
            // synchronously with null, so callers must cope with being called back inside the call
            // itself.
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                UnityEngine.Debug.LogError("url is Empty");
                finished(null);
                return;
            }

            HTTPModule.HTTPMethods requestType = HTTPModule.HTTPMethods.Get;

            // Only GET goes through the manager singleton; the other verbs call Send on the
            // request object.
            NDHttpManager httpManager = NDHttpManager.Instance;
            // The completion delegate runs when the HTTP module finishes the request; it captures
            // uri and finished, so the error log below can still name the URL.
            var request = new NDHttpRequest(uri, requestType, false, false, delegate(NDHttpRequest originalRequest, NDHttpResponse response)
            {
                if (response != null)
                {
                    // On transport or status errors GetResponseData returns an empty string
                    // instead of the body, so the branches below see empty text rather than an
                    // error flag.
                    string text = GetResponseData(originalRequest, response);
                    // For T == string the raw text is returned unchanged; Convert.ChangeType from
                    // string to string yields the same value, and the cast only satisfies the
                    // generic type.
                    if (typeof(T) == typeof(string))
                    {
                        var result = (T)Convert.ChangeType(text, typeof(T));
                        finished(result);
                        return;
                    }
                    // Stays null if parsing throws, so a malformed body reaches the caller as
                    // null, the same signal as a failed request.
                    T finishedCallback = null;
                    try
                    {
                        finishedCallback = JsonTool.FromJson<T>(text);
                    }
                    catch (Exception e)
                    {
                        // The body is logged between bracket markers so an empty or truncated
                        // payload is visible in the log.
                        UnityEngine.Debug.LogError("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text: [[[" + text + "]]]");
                    }
                    finished(finishedCallback);
                }
                else
                {
                    UnityEngine.Debug.LogError("NDHttpRequest callback is null，uri: " + originalRequest.uri);
                    finished(null);
                }
            });
            // JSON Accept and Content-Type are set even though a GET carries no body here.
            request.SetHeader("Accept", "application/json");
            request.SetHeader("Content-Type", "application/json");
            // 设置连接超时与请求超时时间
            request.ConnectTimeOut = System.TimeSpan.FromSeconds(ConnectTimeout);
            request.TimeOut = System.TimeSpan.FromSeconds(RequestTimeout);
            // Submitting to the manager starts the request; the completion delegate above fires
            // later.
            httpManager.SendRequest(request);
        }
        /// <summary>
        /// POST
        /// </summary>
        /// <param name="uri">地址</param>
        /// <param name="body">包体内容</param>
        public static void SendPostRequest<T>(Uri uri, object body, Dictionary<string,string> dict, HttpRequestFinished<T> finished) where T : class
        {
            // Same guard as GET: the callback gets null synchronously and nothing is sent.
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                UnityEngine.Debug.LogError("url is Empty");
                finished(null);
                return;
            }

            HTTPModule.HTTPMethods requestType = HTTPModule.HTTPMethods.Post;

            HTTPModule.NDHttpRequest request = new HTTPModule.NDHttpRequest(uri, requestType, false, false, delegate(NDHttpRequest originalRequest, NDHttpResponse response)
            {
                if (response != null)
                {
                    string text = GetResponseData(originalRequest, response);
                    if (typeof(T) == typeof(string))
                    {
                        var result = (T)Convert.ChangeType(text, typeof(T));
                        finished(result);
                        return;
                    }
                    T finishedCallback = null;
                    try
                    {
                        finishedCallback = JsonTool.FromJson<T>(text);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text: [[[" + text + "]]]");
                    }
                    finished(finishedCallback);
                }
                else
                {
                    UnityEngine.Debug.LogError("NDHttpRequest callback is null，uri: " + originalRequest.uri);
                    finished(null);
                }
            });
            // dict must not be null, because foreach over null throws before anything is sent.
            // Caller headers are applied before the fixed JSON headers below.
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                request.SetHeader(kvp.Key, kvp.Value);
            }
            // The body object is serialized to JSON and sent as UTF-8 bytes, so a non-ASCII
            // character such as "é" takes two bytes in RawData.
            string strContent = JsonTool.ToJson(body);

            request.RawData = System.Text.Encoding.UTF8.GetBytes(strContent);
            request.SetHeader("Accept", "application/json");
            request.SetHeader("Content-Type", "application/json");
            // 设置连接超时与请求超时时间
            request.ConnectTimeOut = System.TimeSpan.FromSeconds(ConnectTimeout);
            request.TimeOut = System.TimeSpan.FromSeconds(RequestTimeout);
            // The request is started directly on the request object rather than through the
            // manager.
            request.Send();
        }
        /// <summary>
        /// PUT
        /// </summary>
        /// <param name="uri">地址</param>
        /// <param name="body">包体内容</param>
        public static void SendPutRequest<T>(Uri uri, object body, Dictionary<string, string> dict, HttpRequestFinished<T> finished) where T : class
        {
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                UnityEngine.Debug.LogError("url is Empty");
                finished(null);
                return;
            }

            HTTPModule.HTTPMethods requestType = HTTPModule.HTTPMethods.Put;

            HTTPModule.NDHttpRequest request = new HTTPModule.NDHttpRequest(uri, requestType, false, false, delegate(NDHttpRequest originalRequest, NDHttpResponse response)
            {
                if (response != null)
                {
                    string text = GetResponseData(originalRequest, response);
                    // PUT folds the string and JSON cases into one path: finishedCallback receives
                    // either the text or the parsed object, and the single finished call below
                    // covers both.
                    T finishedCallback = null;
                    if (typeof(T) == typeof(string))
                    {
                        finishedCallback = (T)Convert.ChangeType(text, typeof(T));
                    }
                    else
                    {
                        try
                        {
                            finishedCallback = JsonTool.FromJson<T>(text);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogError("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text:" + text);
                        }
                    }
                    finished(finishedCallback);
                }
                else
                {
                    UnityEngine.Debug.LogError("NDHttpRequest callback is null，uri: " + originalRequest.uri);
                    finished(null);
                }
            });
            // dict must be non-null here as well; its headers go on before Accept and
            // Content-Type.
            foreach (KeyValuePair<string,string> kvp in dict)
            {
                request.SetHeader(kvp.Key, kvp.Value);
            }
            string strContent = JsonTool.ToJson(body);
            request.RawData = System.Text.Encoding.UTF8.GetBytes(strContent);
            request.SetHeader("Accept", "application/json");
            request.SetHeader("Content-Type", "application/json");
            // 设置连接超时与请求超时时间
            request.ConnectTimeOut = System.TimeSpan.FromSeconds(ConnectTimeout);
            request.TimeOut = System.TimeSpan.FromSeconds(RequestTimeout);
            request.Send();
        }
        /// <summary>
        /// DELETE
        /// </summary>
        /// <param name="uri">地址</param>
        public static void SendDeleteRequest<T>(Uri uri, Dictionary<string, string> dict, HttpRequestFinished<T> finished) where T : class
        {
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                UnityEngine.Debug.LogError("url is Empty");
                finished(null);
                return;
            }

            HTTPModule.HTTPMethods requestType = HTTPModule.HTTPMethods.Delete;


            HTTPModule.NDHttpRequest request = new HTTPModule.NDHttpRequest(uri, requestType, false, false, delegate(NDHttpRequest originalRequest, NDHttpResponse response)
            {
                if (response != null)
                {
                    string text = GetResponseData(originalRequest, response);
                    if (typeof(T) == typeof(string))
                    {
                        var result = (T)Convert.ChangeType(text, typeof(T));
                        finished(result);
                        return;
                    }
                    T finishedCallback = null;
                    try
                    {
                        finishedCallback = JsonTool.FromJson<T>(text);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text:" + text);
                    }
                    finished(finishedCallback);
                }
                else
                {
                    UnityEngine.Debug.LogError("NDHttpRequest callback is null，uri: " + originalRequest.uri);
                    finished(null);
                }
            });

            // DELETE sends no body and sets no JSON headers; only the caller's headers and the two
            // timeouts are applied.
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                request.SetHeader(kvp.Key, kvp.Value);
            }
            // 设置连接超时与请求超时时间
            request.ConnectTimeOut = System.TimeSpan.FromSeconds(ConnectTimeout);
            request.TimeOut = System.TimeSpan.FromSeconds(RequestTimeout);
            request.Send();
        }
        /// <summary>
        /// 上传文件到CS
        /// </summary>
        /// <param name="uri">上传uri</param>
        /// <param name="localFilePath">带上传文件全路径</param>
        /// <param name="distFilePath">上传到CS上的文件地址</param>
        /// <param name="scope">uri对应的scope，scope中不带/;如果为空""，表示bucket为default</param>
        /// <param name="finished">完成后回调</param>
        /// <param name="progress">进度回调</param>
        public static NDCsHttpRequest UploadToCS<T>(Uri uri, string localFilePath, string distFilePath, string scope, HttpRequestFinished<T> finished, Progress progress) where T : class
        {
            // On an invalid URI the callback gets null and the method returns null instead of a
            // request handle, so callers must null-check before tracking the upload.
            if (uri == null || string.IsNullOrEmpty(uri.AbsoluteUri))
            {
                UnityEngine.Debug.LogError("url is Empty");
                finished(null);
                return null;
            }
            // Flag shared by the done and progress delegates: once the done delegate has set it,
            // later progress events are ignored so the reported value cannot drop after
            // completion.
            bool isUploadDone = false;
            return m_CsModule.Upload(uri, localFilePath, distFilePath, scope,   
                delegate(NDHttpRequest originalRequest, NDHttpResponse response)   //done  上传完成
                {
                    if (response != null)
                    {
                        // A successful response with status 200 pushes progress to 1, since the
                        // progress delegate below never reports the final full value itself.
                        if (response.IsSuccess)
                        {
                            if (200 == response.StatusCode)
                            {
                                progress(1);
                            }
                        }
                        string text = GetResponseData(originalRequest, response);
                        if (typeof(T) == typeof(string))
                        {
                            var result = (T)Convert.ChangeType(text, typeof(T));
                            finished(result);
                            return;
                        }
                        T finishedCallback = null;
                        try
                        {
                            finishedCallback = JsonTool.FromJson<T>(text);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogError("json reader " + e.Message + "url :" + uri.AbsoluteUri + ", json Text:" + text);
                        }
                        finished(finishedCallback);
                        // This assignment is reached only through the JSON branch; the string
                        // branch returns above it and leaves the flag false.
                        isUploadDone = true;
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("NDHttpRequest callback is null，uri: " + originalRequest.uri);
                        finished(null);
                    }
                },
                delegate(NDHttpRequest request, long uploaded, long uploadLength)   // 上传进度
                {
                    if (isUploadDone)
                    {
                        return;
                    }
                    // A zero or unknown total reports 0; the range check below then fails for any
                    // non-negative uploaded count, so the division never runs with a zero divisor.
                    if (uploadLength <= 0)
                    {
                        progress(0);
                    }
                    // Only partial progress is reported here, e.g. 10,485,760 of 20,971,520 bytes
                    // gives 0.5. Rounding to two decimals can still show 1 early: 999 of 1000
                    // gives 0.999, which rounds to 1.
                    if (uploaded >= 0 && uploaded < uploadLength)
                    {
                        float result = Math.Min((float)uploaded / uploadLength, 1);
                        result = (float)Math.Round(result, 2);
                        progress(result);
                    }
                },
                delegate(NDHttpRequest originalRequest, NDHttpResponse response)       // 分片上传进度
                {
                },
                delegate(NDHttpRequest request)     // 上传被中断
                {
                    // An interruption reaches the caller as a null result through the same
                    // callback, the same value a parse failure produces.
                    UnityEngine.Debug.LogError("上传任务中断");
                    finished(null);
                },m_FileChunkSize);
        }
        /// <summary>
        /// 获取返回数据
        /// </summary>
        private static string GetResponseData(NDHttpRequest request, NDHttpResponse response)
        {
            // HttpError inspects the request's own response field, not the response argument; any
            // non-empty message means the body is discarded.
            string errorMsg = HttpError(request);
            string text = "";
            if (!string.IsNullOrEmpty(errorMsg))
            {
                text = "";
            }
            else
            {
                // Only error-free responses have their body returned as text.
                text = response.DataAsText;
            }
            return text;
        }


        /// <summary>
        /// 扑抓异常
        /// </summary>
        private static string HttpError(NDHttpRequest request)
        {
            // Stays empty when no error is found, which GetResponseData reads as success.
            string _msg = string.Empty;
            // With no response object the message is the exception text, or a generic service
            // error when there is no exception, each followed by the current URI.
            if (null == request.response)
            {
                if (null != request.Exception)
                {
                    _msg = request.Exception.Message + ", url:" + request.CurrentUri;
                }
                else
                {
                    _msg = "service error, url:" + request.CurrentUri;
                }
            }
            else if (!request.response.IsSuccess)
            {
                // A non-success status produces a message with the code, status message, URI and
                // full response body, e.g. a 404 yields "error code :404, message : ..., url:...".
                _msg = "error code :" + request.response.StatusCode + ", message : " + request.response.Message + ", url:" + request.CurrentUri;
                _msg += "  [responsedata]: " + request.response.DataAsText;
            }
            // This switch only logs the final state and never changes _msg, so the return value
            // depends on the response checks above alone.
            switch (request.State)
            {
                case HTTPModule.HTTPRequestStates.Error :
                    UnityEngine.Debug.LogError("Send - Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                    break;
                case HTTPModule.HTTPRequestStates.Aborted :
                    UnityEngine.Debug.LogError("Send - Request Aborted!");
                    break;
                case HTTPModule.HTTPRequestStates.ConnectionTimedOut :
                    UnityEngine.Debug.LogError("Send - Connection Timed Out!");
                    break;
                case HTTPModule.HTTPRequestStates.TimedOut:
                    UnityEngine.Debug.LogError("Send - Processing the request Timed Out!");
                    break;
                // A finished request logs nothing here; states not listed are ignored.
                case HTTPModule.HTTPRequestStates.Finished:
                    break;
            }
            if (!string.IsNullOrEmpty(_msg))
            {
                // The message is logged here as well as returned, so each failed response is
                // logged at least once through this path.
                UnityEngine.Debug.LogError("HttpError!!! , Msg:" + _msg);
            }
            return _msg;
        }
    }
}
