// Stands in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP(S) request (or a local file read for file:// and plain
// paths) run on a worker thread; the body reaches the download handler once the request is seen to be done.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string _url;
        private readonly string _method;
        private WebTransfer _transfer;
        private bool _delivered;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            _url = url;
            _method = method;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Seconds before the request gives up; 0 waits as long as it takes.</summary>
        public int timeout { get; set; }

        public float downloadProgress { get { return _transfer == null ? 0f : _transfer.progress; } }

        /// <summary>True once the answer (or failure) is in; the body is then handed to the download handler.</summary>
        public bool isDone
        {
            get
            {
                if (_transfer == null || !_transfer.done)
                {
                    return false;
                }
                if (!_delivered)
                {
                    _delivered = true;
                    if (downloadHandler != null && !_transfer.networkError)
                    {
                        downloadHandler.Receive(_transfer.data);
                    }
                }
                return true;
            }
        }

        public bool isNetworkError { get { return isDone && _transfer.networkError; } }

        public bool isHttpError { get { return isDone && _transfer.httpError; } }

        public long responseCode { get { return isDone ? _transfer.responseCode : 0; } }

        /// <summary>Null on success; the failure, or the HTTP status line of an error answer.</summary>
        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                return _transfer.networkError ? _transfer.error : _transfer.httpError ? "HTTP/1.1 " + _transfer.statusLine : null;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_transfer == null)
            {
                _transfer = WebTransfer.Start(_url, _method, null, null, timeout);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Abort()
        {
            if (_transfer != null)
            {
                _transfer.Abort();
            }
        }

        public void Dispose()
        {
            Abort();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD", null);
        }

        public static string EscapeURL(string s, Encoding e)
        {
            return WWWTranscoder.URLEncode(s, e);
        }
    }
}
