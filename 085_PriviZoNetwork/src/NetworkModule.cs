/*
 * Runs the network layer's HTTP traffic on top of BestHTTP. CHttp turns a NetworkRequest into an
 * HTTPRequest with JSON headers, a ten-second timeout and any body, sends it, and is driven as a
 * coroutine by NetworkTask. On completion, OnResponse picks the success or error callback, reports
 * failures to NetworkException and then always runs the final callback. CDownloadBigFile
 * separately streams a GET into a file in 4 KB fragments, resumes from a byte offset when the
 * server honours the range, and reports progress and completion by index so several downloads can
 * share handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using PriviZo.Network.Login;
using System.IO;

namespace PriviZo.Network
{
    #region NetworkModuleInfo

    public class NetworkModule
    {
        public delegate void OnDownloadProgress(HTTPRequest req, int download, int length, string identifier);
        /// <summary>
        /// The index is the one given to CDownloadBigFile, letting one handler tell parallel
        /// downloads apart.
        /// </summary>
        public delegate void OnDownloadBigFileComplete(int index);
        /// <summary>
        /// Counts include bytes already on disk from an earlier attempt, so download and length
        /// cover the whole file.
        /// </summary>
        public delegate void OnDownloadBigFileProgress(int index, int download, int length);

        private static NetworkModule _instance = null;

        public static NetworkModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NetworkModule();
                }
                return _instance;
            }
        }

        public IEnumerator CHttp(NetworkRequest netRequest, params object[] args)
        {
            string lurl = netRequest.scheme + netRequest.host + netRequest.url;
            Uri uri = new Uri(lurl);
            // The lambda captures netRequest and args so OnResponse reaches the caller's callbacks
            // and arguments.
            HTTPRequest request = new HTTPRequest(uri, netRequest.method, (req, resp) => { OnResponse(req, resp, netRequest, args); });

            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/json");
            // 10000 ms, so the whole request gives up after ten seconds.
            request.Timeout = TimeSpan.FromMilliseconds(10000);
            // GET requests never carry a body, even when data is set.
            if (netRequest.method != HTTPMethods.Get)
            {
                if (!string.IsNullOrEmpty(netRequest.data))
                {
                    request.RawData = System.Text.Encoding.UTF8.GetBytes(netRequest.data);
                }
            }
            // Caller headers such as Authorization are added after the JSON defaults.
            if (null != netRequest.Headers)
            {
                foreach (var item in netRequest.Headers)
                {
                    request.AddHeader(item.Key, item.Value);
                }
            }
            request.Send();
            // Yielding the request keeps the coroutine waiting until BestHTTP reports it done.
            yield return request;
        }

        private void OnResponse(HTTPRequest req, HTTPResponse resp, NetworkRequest netRequest, params object[] args)
        {
            string lurl = netRequest.scheme + netRequest.host + netRequest.url;

            // A null response covers connection errors, aborts and timeouts; errorActionHasCalled
            // keeps the error callback to one call per NetworkRequest.
            if (resp == null)
            {
                if (null != netRequest.onRequestFinishedError && netRequest.errorActionHasCalled==false)
                {
                    Debug.LogError("C"+ netRequest.method.ToString()+ " error: request's response is null.\n url:" + lurl);
                    netRequest.onRequestFinishedError(req, args);
                    netRequest.errorActionHasCalled = true;
                }
                NetworkException.Instance.CatchException(req, resp);
            }
            else
            {
                // A body containing host_id counts as a failure even though a response arrived;
                // any other reply, whatever its status code, goes to onRequestFinished.
                if (req.Response.DataAsText.Contains("host_id"))
                {
                    Debug.Log("###ERROR URL:" + lurl + ",###ERROR Info:" + req.Response.DataAsText);

                    if (null != netRequest.onRequestFinishedError && netRequest.errorActionHasCalled == false)
                    {
                        netRequest.onRequestFinishedError(req, args);
                        netRequest.errorActionHasCalled = true;
                    }
                }
                else
                {
                    if (null != netRequest.onRequestFinished)
                    {
                        netRequest.onRequestFinished(req, args);
                    }
                }
            }
            
            // The final callback runs after both success and failure, but is given null instead of
            // the HTTPRequest.
            if (null != netRequest.onRequestFinishedFinal)
            {
                netRequest.onRequestFinishedFinal(null, args);
            }
        }

        /// <summary>
        /// download to a file and get the path
        /// </summary>
        public HTTPRequest CDownloadBigFile(string url, string fileSavePath, OnDownloadBigFileComplete callback, OnDownloadBigFileProgress downloadProgress, int downloaded = 0, int index = 0)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("url");
            }

            // A negative resume offset is clamped to 0, which starts the file from scratch.
            if (downloaded < 0)
            {
                downloaded = 0;
            }

            string nonce = MathMethods.GetNonce(LoginModule.Instance.GetCurrTime());

            Uri uri = new Uri(url);
            // Shared by every callback of this download: dataLength and isGetDataLength come from
            // the first response, currentDownloaded sums bytes received by this request, and
            // writeFailed stops handling after a disk error.
            int dataLength = 0;
            bool isGetDataLength = false;
            int currentDownloaded = 0;
            bool writeFailed = false;
            string directory = Path.GetDirectoryName(fileSavePath);
            HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Get,
                (req, resp) =>
                {
                    // After a write error the request was aborted; the abort's callback returns
                    // here so no further progress or completion is reported.
                    if (writeFailed)
                    {
                        return;
                    }
                    NetworkException.Instance.CatchException(req, resp);
                    // On error, progress is reported once more with the counts so far, so the
                    // caller sees where it stopped.
                    if (req.State == HTTPRequestStates.Error && downloadProgress != null)
                    {
                        downloadProgress(index, downloaded + currentDownloaded, downloaded + dataLength);
                    }

                    if (resp != null)
                    {
                        if (!isGetDataLength)
                        {
                            // content-length is the size of this response, which for a ranged
                            // reply is only the remainder, so the total is downloaded +
                            // dataLength: resuming at 1000 of 5000 bytes gives 4000 and a total of
                            // 5000.
                            var temp = resp.GetFirstHeaderValue("content-length");
                            if (int.TryParse(temp, out dataLength))
                            {
                                isGetDataLength = true;
                            }
                            // A resume was asked for but the reply has no range, so the server is
                            // sending the whole file; the partial file is deleted and the offset
                            // reset to 0 so the data is not appended twice.
                            if (downloaded > 0 && resp.GetRange() == null)
                            {
                                // do not support Breakpoint transmission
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

                        // Each callback yields only the fragments received since the previous one,
                        // and FileMode.Append writes them after what is already on disk.
                        List<byte[]> fragments = resp.GetStreamedFragments();
                        // Write to File!
                        if (fragments != null)
                        {
                            foreach (byte[] array in fragments)
                            {
                                currentDownloaded += array.Length;
                            }
                            try
                            {
                                if (!Directory.Exists(directory))
                                {
                                    Directory.CreateDirectory(directory);
                                }
                                // The stream is opened per batch and closed at once;
                                // FileShare.Read lets others read the partial file meanwhile.
                                using (FileStream fs = new FileStream(fileSavePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                                {
                                    foreach (byte[] array in fragments)
                                    {
                                        fs.Write(array, 0, array.Length);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e);
                                writeFailed = true;
                                // Aborting stops the transfer, and writeFailed makes the abort's
                                // callback return early.
                                req.Abort();
                                return;
                            }
                        }
                        if (downloadProgress != null)
                        {
                            downloadProgress(index, downloaded + currentDownloaded, downloaded + dataLength);
                        }

                        // 结束完成回调
                        bool complete = false;
                        // downloaded appears on both sides, so the test is currentDownloaded ==
                        // dataLength: every byte of this response is in.
                        if (resp.IsStreamingFinished && downloaded + currentDownloaded == downloaded + dataLength && callback != null)
                        {
                            callback(index);
                            complete = true;
                        }

                        // A Finished state that failed the byte check, for example when
                        // content-length was missing and dataLength stayed 0, still reports
                        // completion; complete stops a second call within this invocation.
                        if (req.State == HTTPRequestStates.Finished && !complete && callback != null)
                        {
                            callback(index);
                        }
                    }
                });

            // Streaming delivers the body through repeated callbacks in 4096-byte fragments
            // instead of buffering it all in memory.
            request.UseStreaming = true;
            request.StreamFragmentSize = 1024 * 4;

            // Caching is off so a cached copy is never served in place of the file or the
            // requested range.
            request.DisableCache = true;

            if (downloaded > 0)
            {
                // Asks for bytes from the offset onward; whether the server honoured it is checked
                // in the callback with GetRange.
                request.SetRangeHeader(downloaded);
            }

            request.Send();

            // The returned request lets the caller Abort the download.
            return request;
        }
    }
#endregion
}
