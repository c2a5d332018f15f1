/*
 * Runs a resumable HTTP file download on BestHTTP streaming. DownloadArgs carries the serializable
 * state (url, target path, bytes written, expected length) and the callbacks; DownloadRequest
 * checks the local file against that state, sends a ranged request from the downloaded offset,
 * appends each streamed fragment to the file and validates lengths. A length mismatch or write
 * failure raises ErrorCount, resets downloaded and length to zero and aborts. Success and failure
 * both end with OnDownloadCompleted, invoked through Task.CreateTask after a one-step delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using ND3DPPTCommon;
using Newtonsoft.Json;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// Resume record for one download; the JsonIgnore members keep callbacks and the live request
    /// out of the JSON, so only the plain fields round-trip.
    /// </summary>
    public class DownloadArgs
    {
        public string identifier;//资源识别ID
        public string url;//资源地址
        public string savePath;
        public int downloaded;// 已经下载的字节大小
        public int length; //文件大小
        public string custom;//自定义内容，用户客户端数据传递

        [JsonIgnore]
        public Action<DownloadArgs> OnDownloadProgress;

        //下载完成的回调
        [JsonIgnore]
        public Action<DownloadArgs> OnDownloadCompleted;

        [JsonIgnore]
        private DownloadRequest _downloadRequest;

        /// <summary>
        /// Assigning aborts any previously held request before replacing it, also when null is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public DownloadRequest DownloadRequest
        {
            get
            {
                return _downloadRequest;
            }
            set
            {
                _downloadRequest?.Abort();
                _downloadRequest = value;
            }
        }

        /// <summary>
        /// Fraction from 0 to 1: 250 of 1000 bytes gives 0.25, an unknown length of 0 gives 0, and
        /// downloaded at or past length is capped at 1.
        /// </summary>
        public float progress => length == 0 ? 0 : (downloaded >= length ? 1 : (float)downloaded / length);
    }
    
    
    public class DownloadRequest
    {
        //错误次数
        public int ErrorCount { get; private set; }
        /// <summary>
        /// States counted as failure by IsError and by the null-response path.
        /// </summary>
        private readonly HTTPRequestStates[] _downloadErrorStatus = new HTTPRequestStates[] { HTTPRequestStates.Error, HTTPRequestStates.ConnectionTimedOut, HTTPRequestStates.TimedOut, };

        /// <summary>
        /// States IsDownloading treats as still in progress.
        /// </summary>
        private readonly HTTPRequestStates[] _downloadingStatus = new HTTPRequestStates[] { HTTPRequestStates.Initial, HTTPRequestStates.Queued, HTTPRequestStates.Processing, };
        private HTTPRequest _request;
        private bool _isParseContentLength;
        private bool _dataError; //下载数据出现异常
        private readonly DownloadArgs _downloadArgs;

        /// <summary>
        /// Clears the data-error flag and aborts any request still held, so Start can be called
        /// again on the same object.
        /// </summary>
        private void InitState()
        {
            _dataError = false;
            if (_request != null)
            {
                _request.Abort();
                _request = null;
                LogHelper.Log($"{GetType()} InitState {_downloadArgs?.savePath}");
            }

        }

        /// <summary>
        /// A data error found by this class overrides the HTTP state and reads as Error; before any
        /// request exists the state is Initial.
        /// </summary>
        private HTTPRequestStates States
        {
            get
            {
                if (_dataError)
                {
                    return HTTPRequestStates.Error;
                }
                else if (_request != null)
                {
                    return _request.State;
                }
                else
                {
                    return HTTPRequestStates.Initial;
                }
            }
        }

        public bool IsFinished()
        {
            return States == HTTPRequestStates.Finished;
        }

        public bool IsError()
        {
            return _dataError || _downloadErrorStatus.Contains(States);
        }

        public bool IsDownloading()
        {
            return !_dataError && _downloadingStatus.Contains(States);
        }

        public DownloadRequest(DownloadArgs downloadArgs)
        {
            if (downloadArgs == null)
                throw new ArgumentNullException();
            _downloadArgs = downloadArgs;
        }

        /// <summary>
        /// Either resumes or restarts: CheckPath may delete the file and zero the counters first.
        /// ErrorCount is not reset here, so it accumulates across calls.
        /// </summary>
        public void Start()
        {
            InitState();

            if (CheckPath())
            {
                _dataError = false;
                _isParseContentLength = false;
                var uri = new Uri(_downloadArgs.url);
                _request = new HTTPRequest(uri, OnRequestFinishedDelegate)
                {
                    Timeout = TimeSpan.FromSeconds(10),
                    ConnectTimeout = TimeSpan.FromSeconds(10),
                    UseStreaming = true,
                    StreamFragmentSize = 4096,//4K
                    DisableCache = true,
                };
                // Without a known length the byte count cannot be checked, so the request starts
                // from offset 0.
                if (_downloadArgs.length == 0)
                {
                    _downloadArgs.downloaded = 0;
                }

                _request.SetRangeHeader(_downloadArgs.downloaded);//从已经下载的字节位置继续下载
                _request.Send();
            }
            else
            {
                LogHelper.LogError($"{GetType()} 路径检查异常");
            }

        }

        /// <summary>
        /// With UseStreaming set this callback can run several times per request as fragments
        /// arrive, so the header checks run only until content-length has been parsed, and
        /// completion is judged from the request state.
        /// </summary>
        private void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response)
        {
            // No response means the request failed or was aborted; only the failure states count
            // as an error and notify completion, and anything else returns without a callback.
            if (response == null)
            {
                if (_downloadErrorStatus.Contains(originalRequest.State))
                {
                    ErrorCount++;
                    Task.CreateTask(CallDownloadCompleted());
                }
                return;
            }
            if (_dataError) return;
            if (!_isParseContentLength)
            {
                // A resume was requested but the response carries no range, so the body is the
                // whole file: the partial file is deleted and the counters zeroed so the full
                // length is taken below.
                if (_downloadArgs.downloaded > 0 && response.GetRange() == null)
                {
                    //已经下载的内容大于0 但是服务器不支持文件续传则清理本地文件重新下载
                    LogHelper.Log($"{GetType()} 服务端不支持资源断点续传,清理本地文件并重新下载：{_downloadArgs.savePath}");
                    try
                    {
                        if (File.Exists(_downloadArgs.savePath))
                        {
                            File.Delete(_downloadArgs.savePath);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "文件删除出错");
                    }

                    ResetData();
                }

                var contentLength = response.GetFirstHeaderValue("content-length");
                int.TryParse(contentLength, out var i);
                if (i != 0)
                {
                    _isParseContentLength = true;
                    // For a ranged reply content-length is only the remainder: with length 1000
                    // and 400 already written it must be 600, and 1000 here marks a data error.
                    if (_downloadArgs.length == 0)
                    {
                        _downloadArgs.length = i;
                    }
                    else if (_downloadArgs.length != (_downloadArgs.downloaded + i))
                    {
                        //服务器返回的content-length和之前不一致
                        LogHelper.LogError($"{GetType()} 长度校验出错 length:{_downloadArgs.length} downloaded:{_downloadArgs.downloaded} contentLength:{i} {_downloadArgs.savePath}");
                        _dataError = true;
                    }
                }
                else
                {
                    LogHelper.LogError($"{GetType()} content-length获取失败：{_downloadArgs.savePath}");
                    _dataError = true;
                }
            }
            // Without an expected length the download cannot be verified, so it is treated as a
            // data error.
            if (_downloadArgs.length == 0)
            {
                LogHelper.LogError($"{GetType()} downloadBody.length == 0 ：{_downloadArgs.savePath}");
                _dataError = true;
            }

            if (!_dataError)
            {
                var streamedFragments = response.GetStreamedFragments();

                if (streamedFragments != null)
                {
                    try
                    {
                        // Append mode writes after the bytes already on disk, which CheckPath has
                        // matched to downloaded, so the file lines up with the offset sent in the
                        // range header.
                        using (FileStream fileStream = new FileStream(_downloadArgs.savePath, FileMode.Append, System.IO.FileAccess.Write, FileShare.Read))
                        {
                            foreach (var data in streamedFragments)
                            {
                                fileStream.Write(data, 0, data.Length);
                                _downloadArgs.downloaded += data.Length;
                            }
                        }

                        _downloadArgs.OnDownloadProgress?.Invoke(_downloadArgs);
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e, "文件写入出错");
                        _dataError = true;
                    }
                }
            }

            // At the end the written total must equal the expected length exactly.
            if (_request.State == HTTPRequestStates.Finished && _downloadArgs.length != _downloadArgs.downloaded)
            {
                LogHelper.LogError($"{GetType()} 下载完成，文件长度校验出错 length:{_downloadArgs.length} downloaded:{_downloadArgs.downloaded}  {_downloadArgs.savePath}");
                _dataError = true;
            }

            // With length reset to zero, the next Start has CheckPath delete the file and download
            // from the beginning.
            if (_dataError)
            {
                ErrorCount++;
                ResetData();
                originalRequest.Abort();
            }


            // Fires once the request has finished or an HTTP or data error is flagged; fragments
            // that arrive before then only report progress.
            if (IsFinished() || IsError())//下载完成
            {
                Task.CreateTask(CallDownloadCompleted());
            }

        }

        /// <summary>
        /// Yields one step before invoking, so the callback does not run inside this HTTP callback.
        /// </summary>
        private IEnumerator CallDownloadCompleted()
        {
            yield return null;
            _downloadArgs.OnDownloadCompleted?.Invoke(_downloadArgs);
        }


        /// <summary>
        /// Returns false only when the save path has no directory part or the directory does not
        /// exist after creation; otherwise it brings the file in line with the record and returns
        /// true.
        /// </summary>
        private bool CheckPath()
        {
            //保证文件夹存在
            var directoryName = Path.GetDirectoryName(_downloadArgs.savePath);
            DirectoryInfo directoryInfo = null;
            if (!string.IsNullOrEmpty(directoryName))
            {
                directoryInfo = Directory.CreateDirectory(directoryName);
            }

            if (directoryInfo == null || !directoryInfo.Exists)
            {
                LogHelper.LogError($"{GetType()} 创建文件夹失败，{directoryName}");
                return false;
            }
            else
            {
                //保证文件存在，并且和记录的状态相同
                var file = new FileInfo(_downloadArgs.savePath);
                //状态和记录的大小不一致时，重新开始下载
                if (file.Exists)
                {
                    // Example: the record says 400 bytes but the file holds 300, so the file is
                    // deleted and the download restarts at 0; the same happens when no length is
                    // known or the count exceeds it.
                    if (_downloadArgs.downloaded != file.Length || _downloadArgs.length == 0 || _downloadArgs.downloaded > _downloadArgs.length)
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }

                        ResetData();
                    }
                }
                else
                {
                    // No file on disk means there is nothing to resume.
                    ResetData();
                }
                return true;
            }
        }

        private void ResetData()
        {
            _downloadArgs.downloaded = 0;
            _downloadArgs.length = 0;

        }

        /// <summary>
        /// Stops the current request; the DownloadRequest setter on DownloadArgs calls this on the
        /// request it replaces.
        /// </summary>
        public void Abort()
        {
            LogHelper.Log($"{GetType()} Abort {_downloadArgs.savePath}");
            _request?.Abort();
        }

    }
}
