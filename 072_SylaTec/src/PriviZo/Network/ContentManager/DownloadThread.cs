using BestHTTP;
using System.IO;
using UnityEngine;

namespace PriviZo.Network.ContentManager
{
    public class DownloadThread
    {
        DownloadThread.OnDownloadBigFileComplete _completeCallBack = null;
        DownloadThread.OnDownloadBigFileProgress _downloadProgress = null;

        DownloadUrlClass _urlClass = null;
        HTTPRequest _request = null;

        int _currentDownloaded = 0;
        int _dataLength = 0;
        bool _isGetDataLength = false;

        string _directory = string.Empty;

        public DownloadThread(OnDownloadBigFileComplete callback, OnDownloadBigFileProgress downloadProgress, DownloadUrlClass downloadClass, DownloadObjectItem downloadObjectItem)
        {
            _completeCallBack = callback;
            _downloadProgress = downloadProgress;
            _urlClass = downloadClass;
            Item = downloadObjectItem;
            _currentDownloaded = 0;
            _dataLength = 0;
            _isGetDataLength = false;
            _directory = Path.GetDirectoryName(_urlClass.fileSavePath);
        }

        public DownloadObjectItem Item { get; private set; }

        public delegate void OnDownloadBigFileComplete(DownloadObjectItem item, int index);

        public delegate void OnDownloadBigFileProgress(DownloadObjectItem item, int index, int download, int length, HTTPRequestStates state);

        public void BeginDownloadFiles()
        {
            System.Uri uri = new System.Uri(_urlClass.url);
            _request = new HTTPRequest(uri, HTTPMethods.Get, OnRequestFinishedDelegate);
            _request.Timeout = System.TimeSpan.FromSeconds(30);
            _request.ConnectTimeout = System.TimeSpan.FromSeconds(30);
            _request.UseStreaming = true;
            _request.StreamFragmentSize = 4096;
            _request.DisableCache = true;
            // A Range request is sent only when earlier bytes exist and resuming is allowed.
            if (_urlClass.ignoreDownloaded == false && _urlClass.downloaded > 0)
            {
                _request.SetRangeHeader(_urlClass.downloaded);
            }

            _request.Send();
        }

        void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response)
        {
            // Errors and timeouts still report progress with their state before any response is
            // handled.
            if ((originalRequest.State == HTTPRequestStates.Error
                || originalRequest.State == HTTPRequestStates.TimedOut)
                || originalRequest.State == HTTPRequestStates.ConnectionTimedOut)
            {
                if (_downloadProgress != null)
                {
                    _downloadProgress(Item, _urlClass.index, _urlClass.downloaded + _currentDownloaded, _urlClass.downloaded + _dataLength, originalRequest.State);
                }
                
            }

            if (response == null)
            {
                return;
            }

            // Content-Length is read only from the first callback; with a Range request it counts
            // the remaining bytes, which is why totals add downloaded.
            if (_isGetDataLength == false)
            {
                string fileLengthStr = response.GetFirstHeaderValue("content-length");
                if (int.TryParse(fileLengthStr, out _dataLength) == true)
                {
                    _isGetDataLength = true;
                }

                // No Range in the reply means the server sent the whole file, so the partial file
                // is deleted and the offset reset to zero.
                if (_urlClass.downloaded > 0 && response.GetRange() == null)  //不支持断点续传
                {
                    try
                    {
                        if (File.Exists(_urlClass.fileSavePath))
                        {
                            File.Delete(_urlClass.fileSavePath);
                        }
                        
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex);
                    }
                    _urlClass.downloaded = 0;

                    Debug.LogWarning(string.Format("不支持断点续传，下载地址：{0}  保存路径：{1}", _urlClass.url, _urlClass.fileSavePath));
                }
            }

            // Streaming delivers this callback repeatedly; each batch of fragments is added to the
            // running count and appended.
            var fragments = response.GetStreamedFragments();
            if (fragments != null)
            {
                foreach (var frags in fragments)
                {
                    _currentDownloaded += frags.Length;
                }

                try
                {
                    if (!Directory.Exists(_directory))
                    {
                        Directory.CreateDirectory(_directory);
                    }

                    using (FileStream fileStream = new FileStream(_urlClass.fileSavePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    {
                        foreach (var frags in fragments)
                        {
                            fileStream.Write(frags, 0, frags.Length);
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    Debug.LogError(ex);
                }
            }

            if (_downloadProgress != null)
            {
                _downloadProgress(Item, _urlClass.index, _urlClass.downloaded + _currentDownloaded, _urlClass.downloaded + _dataLength, originalRequest.State);
            }
            
            bool isDownloadCompeleted = false;
            // Completion requires all streamed bytes to equal Content-Length; both sides add
            // downloaded, so it reduces to currentDownloaded == dataLength.
            if (response.IsStreamingFinished
                && _urlClass.downloaded + _currentDownloaded == _urlClass.downloaded + _dataLength
                && _completeCallBack != null)
            {
                _completeCallBack(Item, _urlClass.index);

                isDownloadCompeleted = true;
            }

            // Finished with a byte mismatch still completes, after recording the received count as
            // the new offset.
            if (originalRequest.State == HTTPRequestStates.Finished && isDownloadCompeleted == false)
            {
                _urlClass.downloaded = _currentDownloaded;
                if (_downloadProgress != null)
                {
                    _downloadProgress(Item, _urlClass.index, _urlClass.downloaded, _urlClass.downloaded + _dataLength, originalRequest.State);
                }

                if (_completeCallBack != null)
                {
                    _completeCallBack(Item, _urlClass.index);
                }
            }
        }

        public void Abort()
        {
            if (_request != null)
            {
                _request.Abort();
            }
        }
    }
}
