// Stands in for Best HTTP's BestHTTP.HTTPRequest: one HTTP request, sent by .NET's HttpWebRequest on a worker
// thread; its callback (and upload progress) run on the main thread through HTTPManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading;

namespace BestHTTP
{
    public sealed class HTTPRequest
    {
        readonly HTTPMethods method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string>> binaries = new List<Tuple<string, byte[], string>>();
        long rangeStart = -1;
        HttpWebRequest web;
        readonly object sync = new object();
        bool aborted;
        bool done;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            CurrentUri = uri;
            method = methodType;
            Callback = callback;
        }

        public OnUploadProgressDelegate OnUploadProgress;

        public OnRequestFinishedDelegate Callback { get; set; }

        // The address asked, or the one answered from after redirects.
        public Uri CurrentUri { get; private set; }

        // The body as is; when null, the fields and binary data added make a form.
        public byte[] RawData { get; set; }

        // How long the request may take once connected.
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        // Hands the body over in fragments (HTTPResponse.GetStreamedFragments) in repeated callbacks.
        public bool UseStreaming { get; set; }

        public int StreamFragmentSize { get; set; } = 4 * 1024;

        public bool DisableCache { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public HTTPResponse Response { get; private set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        // Asks for the body from this byte on (a resumed download).
        public void SetRangeHeader(long firstBytePos)
        {
            rangeStart = firstBytePos;
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName)
        {
            binaries.Add(Tuple.Create(fieldName, content, fileName));
        }

        public HTTPRequest Send()
        {
            HTTPManager.Setup();
            State = HTTPRequestStates.Queued;
            // Each Send starts its own thread at once, whereas Best HTTP queues requests in
            // HTTPManager and limits connections per server.
            new Thread(Run) { IsBackground = true }.Start();
            return this;
        }

        public void Abort()
        {
            lock (sync)
            {
                if (aborted || done)
                {
                    return;
                }
                aborted = true;
                if (web != null)
                {
                    web.Abort();
                }
            }
        }

        void Run()
        {
            try
            {
                State = HTTPRequestStates.Processing;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(CurrentUri);
                request.Method = method.ToString().ToUpperInvariant();
                request.Timeout = Milliseconds(ConnectTimeout.TotalMilliseconds + Timeout.TotalMilliseconds);
                // Here Timeout bounds each single read or write of the streams, not the whole
                // request after connecting as Best HTTP's Timeout does.
                request.ReadWriteTimeout = Milliseconds(Timeout.TotalMilliseconds);
                if (DisableCache)
                {
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                }
                foreach (KeyValuePair<string, string> header in headers)
                {
                    SetWebHeader(request, header.Key, header.Value);
                }
                if (rangeStart >= 0)
                {
                    request.AddRange(rangeStart);
                }
                lock (sync)
                {
                    if (aborted)
                    {
                        throw new WebException("aborted", WebExceptionStatus.RequestCanceled);
                    }
                    web = request;
                }
                byte[] body = Body(request);
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        for (int sent = 0; sent < body.Length;)
                        {
                            int count = Math.Min(64 * 1024, body.Length - sent);
                            stream.Write(body, sent, count);
                            sent += count;
                            long uploaded = sent;
                            HTTPManager.RunOnMainThread(() => OnUploadProgress?.Invoke(this, uploaded, body.Length));
                        }
                    }
                }
                HttpWebResponse answer;
                try
                {
                    answer = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    answer = (HttpWebResponse)e.Response;
                }
                using (answer)
                {
                    Receive(answer);
                }
            }
            catch (Exception e)
            {
                bool timedOut = e is WebException && ((WebException)e).Status == WebExceptionStatus.Timeout;
                End(aborted ? HTTPRequestStates.Aborted : timedOut ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error,
                    null, aborted ? null : e);
            }
        }

        // Reads the answer: whole, or fragment by fragment with a callback whenever fragments wait.
        void Receive(HttpWebResponse answer)
        {
            HTTPResponse response = new HTTPResponse(answer);
            Uri answeredFrom = answer.ResponseUri;
            using (Stream stream = answer.GetResponseStream())
            {
                if (!UseStreaming)
                {
                    MemoryStream all = new MemoryStream();
                    stream.CopyTo(all);
                    response.Data = all.ToArray();
                }
                else
                {
                    HTTPManager.RunOnMainThread(() => Response = response);
                    int size = Math.Max(StreamFragmentSize, 1);
                    byte[] buffer = new byte[size];
                    int filled = 0;
                    while (true)
                    {
                        int read = stream.Read(buffer, filled, size - filled);
                        filled += read;
                        if (filled == size || (read == 0 && filled > 0))
                        {
                            byte[] fragment = new byte[filled];
                            Array.Copy(buffer, fragment, filled);
                            filled = 0;
                            if (response.AddFragment(fragment))
                            {
                                HTTPManager.RunOnMainThread(() =>
                                {
                                    if (!done)
                                    {
                                        Callback?.Invoke(this, response);
                                    }
                                });
                            }
                        }
                        if (read == 0)
                        {
                            break;
                        }
                    }
                }
            }
            CurrentUri = answeredFrom;
            End(HTTPRequestStates.Finished, response, null);
        }

        // The last callback, on the main thread.
        void End(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            HTTPManager.RunOnMainThread(() =>
            {
                lock (sync)
                {
                    if (done)
                    {
                        return;
                    }
                    done = true;
                }
                State = state;
                Exception = exception;
                Response = response;
                if (response != null)
                {
                    response.IsStreamingFinished = UseStreaming;
                }
                Callback?.Invoke(this, response);
            });
        }

        // The body: RawData, else a form of the added fields (multipart when binary data was added).
        byte[] Body(HttpWebRequest request)
        {
            if (RawData != null)
            {
                return RawData;
            }
            if (binaries.Count == 0 && fields.Count == 0)
            {
                return null;
            }
            if (binaries.Count == 0)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                List<string> pairs = fields.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                return Encoding.UTF8.GetBytes(string.Join("&", pairs));
            }
            string boundary = "BestHTTP_HTTPMultiPartForm_" + Guid.NewGuid().ToString("N");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            MemoryStream form = new MemoryStream();
            foreach (KeyValuePair<string, string> field in fields)
            {
                Write(form, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n"
                    + "Content-Type: text/plain; charset=utf-8\r\n\r\n" + field.Value + "\r\n");
            }
            foreach (Tuple<string, byte[], string> binary in binaries)
            {
                Write(form, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + binary.Item1 + "\"; filename=\""
                    + binary.Item3 + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                form.Write(binary.Item2, 0, binary.Item2.Length);
                Write(form, "\r\n");
            }
            Write(form, "--" + boundary + "--\r\n");
            return form.ToArray();
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        // HttpWebRequest takes some headers only through its properties.
        static void SetWebHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "accept":
                    request.Accept = value;
                    break;
                case "content-type":
                    request.ContentType = value;
                    break;
                case "user-agent":
                    request.UserAgent = value;
                    break;
                case "referer":
                    request.Referer = value;
                    break;
                case "content-length":
                    break;
                default:
                    request.Headers.Add(name, value);
                    break;
            }
        }

        static int Milliseconds(double milliseconds)
        {
            return milliseconds >= int.MaxValue ? System.Threading.Timeout.Infinite : (int)milliseconds;
        }
    }
}
