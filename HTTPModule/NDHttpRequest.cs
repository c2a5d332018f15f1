/*
 * Wraps a BestHTTP request. Settings, headers, fields and binary parts are collected here and
 * copied into a new HTTPRequest only by Send, so later changes do not reach a request already
 * sent. OnFinished receives every callback: for a download it streams parts into the temporary
 * file through Receive. On the final call it closes the file and moves it to realFile on a
 * successful finish, then calls callback once. SetDownload must come before Send, because a set
 * savePath is what selects streaming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BestHTTP;

namespace HTTPModule
{
    /// <summary>
    /// One HTTP request, sent by BestHTTP; its callbacks run on the main thread. A download request
    /// (NDHttpManager.inlineDownLoad) writes the body to a temporary file under its save folder, resuming a file left
    /// there by an earlier try when asked, and moves it to its real file at the end.
    /// </summary>
    public class NDHttpRequest
    {
        /// <summary>
        /// Held as lists so Send can replay them onto each new HTTPRequest it creates.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string>> binaries = new List<Tuple<string, byte[], string>>();
        private HTTPRequest request;
        private HTTPRequestStates state = HTTPRequestStates.Initial;

        // A download to a file.
        private OnNDDownloadProgressDelegate downloadProgress;
        private bool isContinue;
        private string savePath;
        private string realFile;
        private FileStream file;
        /// <summary>
        /// Bytes already in the temporary file when Send ran; received starts from this count when
        /// the server resumes.
        /// </summary>
        private long resumedBytes;
        private long received;
        /// <summary>
        /// -1 until a content-length header is seen.
        /// </summary>
        private long total = -1;

        public NDHttpRequest(Uri uri)
            : this(uri, HTTPMethods.Get, true, false, null)
        {
        }

        public NDHttpRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnNDRequestFinishedDelegate callback)
            : this(uri, methodType, isKeepAlive, disableCache, callback, null)
        {
        }

        public NDHttpRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnNDRequestFinishedDelegate callback,
            OnNDUploadProgressDelegate uploadProgress)
        {
            this.uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            this.callback = callback;
            this.uploadProgress = uploadProgress;
        }

        /// <summary>
        /// The address asked.
        /// </summary>
        public Uri uri { get; private set; }

        public HTTPMethods MethodType { get; set; }

        public OnNDRequestFinishedDelegate callback;

        public OnNDUploadProgressDelegate uploadProgress;

        public bool IsKeepAlive { get; set; }

        public bool DisableCache { get; set; }

        /// <summary>
        /// The body as is; when null, the fields and binary data added make a form.
        /// </summary>
        public byte[] RawData { get; set; }

        public TimeSpan ConnectTimeOut { get; set; } = TimeSpan.FromSeconds(20);

        public TimeSpan TimeOut { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// The file a chunked upload reads from (NDCSModule closes it after the last chunk).
        /// </summary>
        public FileStream downloadCacheFile;

        public HTTPRequestStates State
        {
            get { return state; }
        }

        /// <summary>
        /// The answer, once it came (null when none came).
        /// </summary>
        public NDHttpResponse response { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// The address answered from (after redirects), else the one asked.
        /// </summary>
        public Uri CurrentUri
        {
            get { return request != null ? request.CurrentUri : uri; }
        }

        /// <summary>
        /// The temporary file of a download, named after its address.
        /// </summary>
        public string TempFile
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    // Hashing the absolute address gives the same name on every try, which lets a
                    // later Send find the partial file; two requests for one address in the same
                    // folder share that file.
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(uri.AbsoluteUri));
                    return Path.Combine(savePath, BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant() + ".tmp");
                }
            }
        }

        public void SetUri(Uri newUri)
        {
            uri = newUri;
        }

        public void SetHeader(string name, string value)
        {
            // Names compare case-insensitively, so setting "content-type" replaces an earlier
            // "Content-Type".
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName)
        {
            binaries.Add(Tuple.Create(fieldName, content, fileName));
        }

        /// <summary>
        /// Makes this a download of the body into realFile (through a temporary file in savePath).
        /// </summary>
        internal void SetDownload(OnNDDownloadProgressDelegate progress, bool resume, string saveFolder, string targetFile)
        {
            downloadProgress = progress;
            isContinue = resume;
            // A null or empty folder falls back to the system temporary folder, so savePath is
            // never null after this call.
            savePath = string.IsNullOrEmpty(saveFolder) ? Path.GetTempPath() : saveFolder;
            realFile = targetFile;
        }

        public NDHttpRequest Send()
        {
            // The method goes through its integer value, so each member must share its number with
            // the BestHTTP method of the same name.
            request = new HTTPRequest(uri, (BestHTTP.HTTPMethods)(int)MethodType, OnFinished);
            request.ConnectTimeout = ConnectTimeOut;
            request.Timeout = TimeOut;
            request.DisableCache = DisableCache;
            request.RawData = RawData;
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.SetHeader(header.Key, header.Value);
            }
            foreach (KeyValuePair<string, string> field in fields)
            {
                request.AddField(field.Key, field.Value);
            }
            foreach (Tuple<string, byte[], string> binary in binaries)
            {
                request.AddBinaryData(binary.Item1, binary.Item2, binary.Item3);
            }
            if (uploadProgress != null)
            {
                request.OnUploadProgress = (original, uploaded, length) => uploadProgress(this, uploaded, length);
            }
            if (savePath != null)
            {
                Directory.CreateDirectory(savePath);
                // With resume on and 300 bytes on disk, the range header asks for the body from
                // byte 300 onward; without resume or without a file, no range is sent.
                resumedBytes = isContinue && File.Exists(TempFile) ? new FileInfo(TempFile).Length : 0;
                if (resumedBytes > 0)
                {
                    request.SetRangeHeader(resumedBytes);
                }
                // Streaming makes BestHTTP hand over the body in fragments of up to 64 KB during
                // the transfer instead of keeping all of it in memory.
                request.UseStreaming = true;
                request.StreamFragmentSize = 64 * 1024;
            }
            state = HTTPRequestStates.Queued;
            request.Send();
            return this;
        }

        public void Abort()
        {
            if (request != null)
            {
                request.Abort();
            }
        }

        // Each streamed part and the end, on the main thread.
        private void OnFinished(HTTPRequest original, HTTPResponse answer)
        {
            state = (HTTPRequestStates)(int)original.State;
            if (savePath != null && answer != null)
            {
                try
                {
                    Receive(answer);
                }
                catch (IOException e)
                {
                    // A failed disk write aborts the transfer and closes the file, leaving the
                    // partial file in place. The error goes to callback with no response.
                    original.Abort();
                    CloseFile();
                    Exception = e;
                    state = HTTPRequestStates.Error;
                    callback?.Invoke(this, null);
                    return;
                }
            }
            // Streamed parts arrive while the state is Processing; only the last call goes on to
            // set the response and call back.
            if (state == HTTPRequestStates.Processing)
            {
                return;
            }
            Exception = original.Exception;
            response = answer == null ? null : new NDHttpResponse(answer);
            if (savePath != null)
            {
                CloseFile();
                // The copy happens only for a finished, successful answer that has a target;
                // otherwise the temporary file stays for a resumed try.
                if (state == HTTPRequestStates.Finished && response.IsSuccess && !string.IsNullOrEmpty(realFile))
                {
                    string folder = Path.GetDirectoryName(realFile);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    // Copy with overwrite and then delete, so an existing target file is replaced.
                    File.Copy(TempFile, realFile, true);
                    File.Delete(TempFile);
                }
            }
            callback?.Invoke(this, response);
        }

        // Appends the streamed parts of a successful answer to the temporary file and reports the progress.
        private void Receive(HTTPResponse answer)
        {
            // Only 200 (whole body) and 206 (partial content for a range) are written. Any other
            // status still takes the fragments but writes nothing.
            bool success = answer.StatusCode == 200 || answer.StatusCode == 206;
            List<byte[]> parts = answer.GetStreamedFragments();
            if (!success)
            {
                return;
            }
            if (file == null)
            {
                // Appends only when the server answered the range with 206; a 200 after asking for
                // a range carries the whole body, so the file starts over.
                bool resumed = answer.StatusCode == 206 && resumedBytes > 0;
                file = new FileStream(TempFile, resumed ? FileMode.Append : FileMode.Create, FileAccess.Write);
                received = resumed ? resumedBytes : 0;
                long length;
                if (long.TryParse(answer.GetFirstHeaderValue("content-length"), out length))
                {
                    // content-length counts only this answer's body, so the resumed bytes are
                    // added: 300 on disk plus a length of 700 gives a total of 1000.
                    total = received + length;
                }
            }
            if (parts != null)
            {
                foreach (byte[] part in parts)
                {
                    file.Write(part, 0, part.Length);
                    received += part.Length;
                }
                // Progress is reported once per batch of parts, with both counts cast to int.
                downloadProgress?.Invoke(this, (int)received, (int)total);
            }
        }

        private void CloseFile()
        {
            if (file != null)
            {
                file.Dispose();
                file = null;
            }
        }
    }
}
