/*
 * Queues HTTP downloads and uploads and starts them from a hidden Unity component that survives
 * scene loads, within per-kind concurrency caps (3 on Android, 5 elsewhere). Download and Upload
 * only build an NDCsHttpRequest wrapper with wrapped callbacks and enqueue it. Each frame, Update
 * runs one posted Action, ticks the token timers of uploads waiting on a token, starts one upload
 * and tries one download. Completion and abort delegates decrement uploadingcount or downloadcount
 * to free a slot. Uploads below smallSize go as one multipart POST; larger files go as ordered
 * chunks, and each chunk's success callback sends the next one.
 */
namespace HTTPClient.Module
{
    using HTTPModule;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;

    public class NDCSModule : MonoBehaviour
    {
        /// <summary>
        /// Uploads holding a slot: raised in Update when one is dequeued, lowered by the
        /// completion, failure and abort delegates that Upload builds, and compared with
        /// uploadthreadMax.
        /// </summary>
        private int uploadingcount;
        /// <summary>
        /// Active downloads, compared with downloadthreadMax in Update; the Download delegates
        /// lower it when a request finishes or is aborted.
        /// </summary>
        internal int downloadcount;
        private int downloadthreadMax;
        private int uploadthreadMax;
        /// <summary>
        /// Uploads whose first request is built but not yet sent; Update dequeues at most one per
        /// frame.
        /// </summary>
        private Queue<NDCsHttpRequest> WaitUploadQueue = new Queue<NDCsHttpRequest>();
        /// <summary>
        /// Downloads waiting for a free slot; Update puts one back at the end when its download()
        /// call returns false.
        /// </summary>
        internal Queue<NDCsHttpRequest> WaitDownloadQueue = new Queue<NDCsHttpRequest>();
        /// <summary>
        /// Per continue key, the requests collected by CacheContinuerequest; the first request for
        /// a key creates its queue.
        /// </summary>
        private Dictionary<string, Queue<NDCsHttpRequest>> WaitCountinue = new Dictionary<string, Queue<NDCsHttpRequest>>();
        internal List<string> DoingContinue = new List<string>();
        /// <summary>
        /// Requests that share a continue key, so that one download's progress can be forwarded to
        /// the others with the same key.
        /// </summary>
        internal Dictionary<string, List<NDCsHttpRequest>> sameContinue = new Dictionary<string, List<NDCsHttpRequest>>();
        /// <summary>
        /// Uploads whose needInitToken reported that a token is required; Update times them every
        /// frame and sends each one once a token arrives or the wait runs out.
        /// </summary>
        internal List<NDCsHttpRequest> StartUploadQueue = new List<NDCsHttpRequest>();
        private static NDCSModule m_instance;
        private NDHttpManager ndhttpManager;
        /// <summary>
        /// Actions posted through en, run one per frame by Update on the Unity main thread.
        /// </summary>
        internal Queue<Action> queues = new Queue<Action>();

        /// <summary>
        /// Caps concurrent downloads and uploads at 3 each on Android and 5 each on other
        /// platforms; SetDownloadThreadMax and SetUploadThreadMax can change the caps later.
        /// </summary>
        public NDCSModule()
        {
            this.ndhttpManager = new NDHttpManager();
            if (Application.platform != RuntimePlatform.Android)
            {
                this.downloadthreadMax = 5;
                this.uploadthreadMax = 5;
            }
            else
            {
                this.downloadthreadMax = 3;
                this.uploadthreadMax = 3;
            }
        }

        /// <summary>
        /// Posts an action to run later in Update; a backlog of N actions takes N frames to drain.
        /// </summary>
        public void en(Action item)
        {
            this.queues.Enqueue(item);
        }

        /// <summary>
        /// Builds a GET download through NDHttpManager.inlineDownLoad and queues it without sending
        /// it; Update starts it when downloadcount is below downloadthreadMax. The returned wrapper
        /// carries the abort delegate built here.
        /// </summary>
        [Obsolete]
        public NDCsHttpRequest Download(Uri url, OnNDRequestFinishedDelegate callback, OnNDDownloadProgressDelegate progress, bool isContinue = false, string savepath = "NDHttpTemp", string realFile = null)
        {
            // '%' is escaped first so that the '%' in the later %23, %2B and %20 escapes is not
            // escaped again; for example "a b#1" becomes "a%20b%231". A '%' already in the URL,
            // such as in %20, becomes %2520.
            url = new Uri(url.OriginalString.Replace("%", "%25").Replace("#", "%23").Replace("+", "%2B").Replace(" ", "%20"));
            NDCsHttpRequest csrequest = new NDCsHttpRequest();
            csrequest.IsContinue = isContinue;
            csrequest.SavePath = savepath;
            csrequest.progress = progress;
            // Assigned only after the request exists; the progress delegate captures the variable
            // rather than this empty value, so it sees the real key once it is set.
            string key = string.Empty;
            // Frees the download slot and calls DoneForNext; the isAbort check skips both once the
            // wrapper reports itself aborted.
            csrequest.abort = delegate (NDHttpRequest request) {
                if (!csrequest.isAbort)
                {
                    this.downloadcount--;
                    csrequest.DoneForNext();
                }
            };
            // Wraps the caller's callback: for a request that isn't aborted, it releases the slot
            // and calls DoneForNext before handing the response to the caller.
            OnNDRequestFinishedDelegate callbackCopy = delegate (NDHttpRequest req, NDHttpResponse rep) {
                if (!csrequest.isAbort)
                {
                    this.downloadcount--;
                    csrequest.DoneForNext();
                    if (callback != null)
                    {
                        callback(req, rep);
                    }
                }
            };
            // Forwards each progress report to every other request registered under the same
            // continue key, then to this request's own handler; with three requests on one key,
            // each report reaches all three handlers.
            OnNDDownloadProgressDelegate progresscopy = delegate (NDHttpRequest req, int downloaded, int download) {
                if (isContinue && this.sameContinue.ContainsKey(key))
                {
                    List<NDCsHttpRequest> list = this.sameContinue[key];
                    int i = 0;
                    int count = list.Count;
                    while (i < count)
                    {
                        NDCsHttpRequest item = list[i];
                        if (item != csrequest)
                        {
                            OnNDDownloadProgressDelegate itemProgress = item.progress;
                            if (itemProgress != null)
                            {
                                itemProgress(item.request, downloaded, download);
                            }
                        }
                        i++;
                    }
                }
                if (progress != null)
                {
                    progress(req, downloaded, download);
                }
            };
            NDHttpRequest downloadRequest = this.ndhttpManager.inlineDownLoad(url, null, HTTPMethods.Get, false, false, callbackCopy, progresscopy, null, isContinue, savepath, realFile, true);
            csrequest.request = downloadRequest;
            this.WaitDownloadQueue.Enqueue(csrequest);
            // Only continue downloads are grouped; continueKey is read after the request has been
            // stored on the wrapper.
            if (isContinue)
            {
                key = csrequest.continueKey;
                List<NDCsHttpRequest> list;
                if (this.sameContinue.ContainsKey(key))
                {
                    list = this.sameContinue[key];
                }
                else
                {
                    list = new List<NDCsHttpRequest>();
                    this.sameContinue.Add(key, list);
                }
                list.Add(csrequest);
            }
            return csrequest;
        }

        /// <summary>
        /// Queues a request under its continue key. Returns true only for the first request of a
        /// key, which creates the queue; later requests for the same key are appended and return
        /// false.
        /// </summary>
        internal bool CacheContinuerequest(string key, NDCsHttpRequest request)
        {
            Queue<NDCsHttpRequest> queue;
            if (this.WaitCountinue.ContainsKey(key))
            {
                queue = this.WaitCountinue[key];
                queue.Enqueue(request);
                return false;
            }
            queue = new Queue<NDCsHttpRequest>();
            this.WaitCountinue.Add(key, queue);
            queue.Enqueue(request);
            return true;
        }

        /// <summary>
        /// Rebuilds a token-bearing URL with the token, policy and date from info, keeping only the
        /// scheme, host and path, so the port and other query parameters are not carried over. A
        /// URL without "token=" in its path or query, or an info with a null token, comes back
        /// unchanged.
        /// </summary>
        private Uri refreshTokenUrlInfo(Uri url, RefreshTokenInfo info)
        {
            if (url.PathAndQuery.Contains("token="))
            {
                string urlFormat = "{0}://{1}{2}?token={3}&policy={4}&date={5}&rename=false";
                if (info.token != null)
                {
                    url = new Uri(string.Format(urlFormat, new object[] { url.Scheme, url.Host, url.AbsolutePath, info.token, info.policy, info.date }));
                }
            }
            return url;
        }

        /// <summary>
        /// Opens the file, builds the first upload request without sending it and queues the
        /// wrapper; Update sends it when a slot is free. Files shorter than smallSize (default
        /// 0x1400000 bytes, 20 MiB) go in one POST, others in chunks. callback gets the final or
        /// failing response; smallTrunkCallback gets each successful chunk's response, or the
        /// single success for small files.
        /// </summary>
        public NDCsHttpRequest Upload(Uri url, string filePath, string dstPath, string scope, OnNDRequestFinishedDelegate callback, OnNDUploadProgressDelegate progress, OnNDRequestFinishedDelegate smallTrunkCallback = null, int smallSize = 0x1400000)
        {
            NDCsHttpRequest csrequest = new NDCsHttpRequest();
            // The base abort releases the upload slot and removes the wrapper; it is wrapped below
            // so that aborting also closes the file stream.
            csrequest.abort = delegate (NDHttpRequest request) {
                this.uploadingcount--;
                csrequest.remove();
            };
            int chunk = 0;
            string fileName = Path.GetFileName(filePath);
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // The old delegate is copied so the new abort can chain to it; reading csrequest.abort
            // inside the new delegate instead would make it call itself.
            var baseAbort = csrequest.abort;
            csrequest.abort = delegate (NDHttpRequest request) {
                baseAbort(request);
                fs.Close();
            };
            long fileLength = fs.Length;
            // Strict less-than: a file of exactly smallSize bytes takes the chunked path with a
            // single chunk.
            if (fileLength < smallSize)
            {
                // Every outcome releases the upload slot and removes the wrapper; only success
                // also calls smallTrunkCallback. On failure the caller's callback runs before the
                // release, otherwise after it.
                OnNDRequestFinishedDelegate smallInlineCallback = delegate (NDHttpRequest req, NDHttpResponse rep) {
                    if (rep == null)
                    {
                        this.uploadingcount--;
                        csrequest.remove();
                        if (callback != null)
                        {
                            callback(req, rep);
                        }
                    }
                    else if (!rep.IsSuccess)
                    {
                        if (callback != null)
                        {
                            callback(req, rep);
                        }
                        this.uploadingcount--;
                        csrequest.remove();
                    }
                    else
                    {
                        this.uploadingcount--;
                        csrequest.remove();
                        if (smallTrunkCallback != null)
                        {
                            smallTrunkCallback(req, rep);
                        }
                        if (callback != null)
                        {
                            callback(req, rep);
                        }
                    }
                };
                // The reported total includes the non-file part of the multipart body, and
                // subtracting that overhead rebases progress onto file bytes. Example: a
                // 1,000,000-byte file, upload 1,000,500 and uploaded 600,500 report 600,000 of
                // 1,000,000.
                OnNDUploadProgressDelegate smallInlineprogress = delegate (NDHttpRequest req, long uploaded, long upload) {
                    long overhead = upload - fileLength;
                    if (progress != null)
                    {
                        progress(req, uploaded - overhead, fileLength);
                    }
                };
                // With isThreadMode true the request is built but not sent; smallUpload also reads
                // the whole file and closes the stream.
                this.smallUpload(csrequest, url, fs, fileName, dstPath, scope, smallInlineCallback, smallInlineprogress, true);
            }
            else
            {
                // Set through the out parameter of each chunkUpload call to that chunk's byte
                // count; the progress delegate reads the current value.
                long chunkSize = 0L;
                // Example: for a 5,000,000,000-byte file with the default smallSize, 20,971,520
                // doubles twice to 83,886,080, giving count = ceil(59.6) = 60 chunks.
                long separateSize = this.GetChunkSize(fs.Length, (long) smallSize);
                int count = (int) Math.Ceiling((double) (((double) fs.Length) / ((double) separateSize)));
                long prevUploaded = 0L;
                int chunkCopy = 0;
                // A drop in uploaded is taken as the start of the next chunk's request, so
                // chunkCopy counts finished chunks. Progress is the current chunk's file bytes
                // plus chunkCopy full chunks: with separateSize 83,886,080, chunkCopy 2 and 1,000
                // file bytes sent in the third chunk, it reports 167,773,160.
                OnNDUploadProgressDelegate inlineprogress = delegate (NDHttpRequest req, long uploaded, long upload) {
                    if (uploaded < prevUploaded)
                    {
                        chunkCopy++;
                    }
                    prevUploaded = uploaded;
                    long overhead = upload - chunkSize;
                    if (progress != null)
                    {
                        progress(req, (uploaded - overhead) + (chunkCopy * separateSize), fileLength);
                    }
                };
                // Declared before it is assigned so that the delegate can pass itself to
                // chunkUpload for the next chunk.
                OnNDRequestFinishedDelegate inlinecallback = null;
                inlinecallback = delegate (NDHttpRequest req, NDHttpResponse rep) {
                    if (rep == null)
                    {
                        this.uploadingcount--;
                        csrequest.remove();
                        fs.Close();
                        if (callback != null)
                        {
                            callback(req, rep);
                        }
                    }
                    else if (!rep.IsSuccess)
                    {
                        if (callback != null)
                        {
                            callback(req, rep);
                        }
                        csrequest.remove();
                        this.uploadingcount--;
                        fs.Close();
                    }
                    else
                    {
                        // A success advances to the next chunk, which is sent at once
                        // (isThreadMode false) because this upload still holds its slot. Chunks go
                        // strictly in order, since each one reads from the stream's current
                        // position.
                        chunk++;
                        if (chunk < count)
                        {
                            if (smallTrunkCallback != null)
                            {
                                smallTrunkCallback(req, rep);
                            }
                            this.chunkUpload(csrequest, url, chunk, separateSize, count, fs, fileName, dstPath, scope, inlinecallback, inlineprogress, out chunkSize, false);
                        }
                        else
                        {
                            // Last chunk: the slot is released and the file closed before the
                            // callbacks run.
                            this.uploadingcount--;
                            csrequest.remove();
                            fs.Close();
                            if (smallTrunkCallback != null)
                            {
                                smallTrunkCallback(req, rep);
                            }
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                        }
                    }
                };
                // Builds chunk 0 without sending it and sets chunkSize; Update sends it later.
                this.chunkUpload(csrequest, url, chunk, separateSize, count, fs, fileName, dstPath, scope, inlinecallback, inlineprogress, out chunkSize, true);
            }
            this.WaitUploadQueue.Enqueue(csrequest);
            return csrequest;
        }

        /// <summary>
        /// Forwards to the abort-aware Download, passing filePath as the real file name.
        /// </summary>
        public NDCsHttpRequest Download(string filePath, Uri url, OnNDRequestFinishedDelegate callback, OnNDDownloadProgressDelegate progress, OnNDAbortDelegate abort, bool isContinue = false, string savepath = "NDHttpTemp")
        {
            return this.Download(url, callback, progress, abort, isContinue, savepath, filePath);
        }

        /// <summary>
        /// Same flow as the other obsolete Download, plus an abort callback run when the wrapper is
        /// aborted; progress reports are dropped once the wrapper is marked aborted.
        /// </summary>
        [Obsolete]
        public NDCsHttpRequest Download(Uri url, OnNDRequestFinishedDelegate callback, OnNDDownloadProgressDelegate progress, OnNDAbortDelegate abort, bool isContinue = false, string savepath = "NDHttpTemp", string realfile = null)
        {
            url = new Uri(url.OriginalString.Replace("%", "%25").Replace("#", "%23").Replace("+", "%2B").Replace(" ", "%20"));
            NDCsHttpRequest csrequest = new NDCsHttpRequest();
            csrequest.IsContinue = isContinue;
            csrequest.SavePath = savepath;
            csrequest.progress = progress;
            csrequest.abort = delegate (NDHttpRequest request) {
                if (!csrequest.isAbort)
                {
                    this.downloadcount--;
                    csrequest.DoneForNext();
                    if (abort != null)
                    {
                        abort(request);
                    }
                }
            };
            string key = string.Empty;
            OnNDRequestFinishedDelegate callbackCopy = delegate (NDHttpRequest req, NDHttpResponse rep) {
                if (!csrequest.isAbort)
                {
                    this.downloadcount--;
                    csrequest.DoneForNext();
                    if (callback != null)
                    {
                        callback(req, rep);
                    }
                }
            };
            OnNDDownloadProgressDelegate progresscopy = delegate (NDHttpRequest req, int downloaded, int download) {
                if (!csrequest.isAbort)
                {
                    if (isContinue && this.sameContinue.ContainsKey(key))
                    {
                        List<NDCsHttpRequest> list = this.sameContinue[key];
                        int i = 0;
                        int count = list.Count;
                        while (i < count)
                        {
                            NDCsHttpRequest item = list[i];
                            if (item != csrequest)
                            {
                                OnNDDownloadProgressDelegate itemProgress = item.progress;
                                if (itemProgress != null)
                                {
                                    itemProgress(item.request, downloaded, download);
                                }
                            }
                            i++;
                        }
                    }
                    if (progress != null)
                    {
                        progress(req, downloaded, download);
                    }
                }
            };
            NDHttpRequest downloadRequest = this.ndhttpManager.inlineDownLoad(url, null, HTTPMethods.Get, false, false, callbackCopy, progresscopy, null, isContinue, savepath, realfile, true);
            csrequest.request = downloadRequest;
            this.WaitDownloadQueue.Enqueue(csrequest);
            if (isContinue)
            {
                key = csrequest.continueKey;
                List<NDCsHttpRequest> list;
                if (this.sameContinue.ContainsKey(key))
                {
                    list = this.sameContinue[key];
                }
                else
                {
                    list = new List<NDCsHttpRequest>();
                    this.sameContinue.Add(key, list);
                }
                list.Add(csrequest);
            }
            return csrequest;
        }

        /// <summary>
        /// Same flow as the other Upload. It adds an abort callback, run between the slot release
        /// and remove, and isAbort guards that drop progress and completion reports after an abort.
        /// </summary>
        public NDCsHttpRequest Upload(Uri url, string filePath, string dstPath, string scope, OnNDRequestFinishedDelegate callback, OnNDUploadProgressDelegate progress, OnNDRequestFinishedDelegate smallTrunkCallback, OnNDAbortDelegate abort, int smallSize = 0x1400000)
        {
            NDCsHttpRequest csrequest = new NDCsHttpRequest();
            csrequest.abort = delegate (NDHttpRequest request) {
                this.uploadingcount--;
                if (abort != null)
                {
                    abort(request);
                }
                csrequest.remove();
            };
            int chunk = 0;
            string fileName = Path.GetFileName(filePath);
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            var baseAbort = csrequest.abort;
            csrequest.abort = delegate (NDHttpRequest request) {
                baseAbort(request);
                fs.Close();
            };
            long fileLength = fs.Length;
            if (fileLength < smallSize)
            {
                OnNDRequestFinishedDelegate smallInlineCallback = delegate (NDHttpRequest req, NDHttpResponse rep) {
                    // Reports that arrive once the wrapper is marked aborted are ignored, leaving
                    // the slot release and cleanup to the abort delegate.
                    if (!csrequest.isAbort)
                    {
                        if (rep == null)
                        {
                            this.uploadingcount--;
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                            csrequest.remove();
                        }
                        else if (!rep.IsSuccess)
                        {
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                            csrequest.remove();
                            this.uploadingcount--;
                        }
                        else
                        {
                            this.uploadingcount--;
                            if (smallTrunkCallback != null)
                            {
                                smallTrunkCallback(req, rep);
                            }
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                            csrequest.remove();
                        }
                    }
                };
                OnNDUploadProgressDelegate smallInlineprogress = delegate (NDHttpRequest req, long uploaded, long upload) {
                    if (!csrequest.isAbort)
                    {
                        long overhead = upload - fileLength;
                        if (progress != null)
                        {
                            progress(req, uploaded - overhead, fileLength);
                        }
                    }
                };
                this.smallUpload(csrequest, url, fs, fileName, dstPath, scope, smallInlineCallback, smallInlineprogress, true);
            }
            else
            {
                long chunkSize = 0L;
                long separateSize = this.GetChunkSize(fs.Length, (long) smallSize);
                int count = (int) Math.Ceiling((double) (((double) fs.Length) / ((double) separateSize)));
                long prevUploaded = 0L;
                int chunkCopy = 0;
                // Same chunk-counting progress as the other Upload, silenced after an abort.
                OnNDUploadProgressDelegate inlineprogress = delegate (NDHttpRequest req, long uploaded, long upload) {
                    if (!csrequest.isAbort)
                    {
                        if (uploaded < prevUploaded)
                        {
                            chunkCopy++;
                        }
                        prevUploaded = uploaded;
                        long overhead = upload - chunkSize;
                        if (progress != null)
                        {
                            progress(req, (uploaded - overhead) + (chunkCopy * separateSize), fileLength);
                        }
                    }
                };
                OnNDRequestFinishedDelegate inlinecallback = null;
                inlinecallback = delegate (NDHttpRequest req, NDHttpResponse rep) {
                    if (!csrequest.isAbort)
                    {
                        if (rep == null)
                        {
                            this.uploadingcount--;
                            fs.Close();
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                            csrequest.remove();
                        }
                        else if (!rep.IsSuccess)
                        {
                            if (callback != null)
                            {
                                callback(req, rep);
                            }
                            csrequest.remove();
                            this.uploadingcount--;
                            fs.Close();
                        }
                        else
                        {
                            chunk++;
                            if (chunk < count)
                            {
                                if (smallTrunkCallback != null)
                                {
                                    smallTrunkCallback(req, rep);
                                }
                                this.chunkUpload(csrequest, url, chunk, separateSize, count, fs, fileName, dstPath, scope, inlinecallback, inlineprogress, out chunkSize, false);
                            }
                            else
                            {
                                csrequest.remove();
                                this.uploadingcount--;
                                fs.Close();
                                if (smallTrunkCallback != null)
                                {
                                    smallTrunkCallback(req, rep);
                                }
                                if (callback != null)
                                {
                                    callback(req, rep);
                                }
                                csrequest.remove();
                            }
                        }
                    }
                };
                this.chunkUpload(csrequest, url, chunk, separateSize, count, fs, fileName, dstPath, scope, inlinecallback, inlineprogress, out chunkSize, true);
            }
            this.WaitUploadQueue.Enqueue(csrequest);
            return csrequest;
        }

        /// <summary>
        /// Drives all queued work from the Unity frame loop, so at most one new upload and one
        /// download attempt start per frame, whatever the caps.
        /// </summary>
        private void Update()
        {
            if (this.queues.Count != 0)
            {
                // Only one posted action runs per frame.
                Action action = this.queues.Dequeue();
                if (action != null)
                {
                    action();
                }
            }
            // Uploads that need a token are timed here with frame time. A TimeOut of 1000 seconds
            // or more forces a send and restarts that wait. A token older than 60
            // seconds is refreshed.
            for (int i = 0; i < this.StartUploadQueue.Count; i++)
            {
                NDCsHttpRequest item = this.StartUploadQueue[i];
                item.TokenLastTime += Time.deltaTime;
                item.TimeOut += Time.deltaTime;
                if (item.TimeOut >= 1000f)
                {
                    item.request.Send();
                    item.isNeed = false;
                    item.TimeOut = 0f;
                }
                else if (item.TokenLastTime >= 60f)
                {
                    // When a token arrives, the request is retargeted with it and sent if it still
                    // needs a token, and both timers restart. On null, TokenLastTime is set to 55,
                    // so the next refresh is tried about five seconds later.
                    item.refreshToken((Action<string, string, string>) ((token, policy, date) => {
                        if (token != null)
                        {
                            item.TokenInfo.token = token;
                            item.TokenInfo.policy = policy;
                            item.TokenInfo.date = date;
                            if (item.needInitToken())
                            {
                                item.request.SetUri(this.refreshTokenUrlInfo(item.request.uri, item.TokenInfo));
                                item.request.Send();
                                item.isNeed = false;
                            }
                            item.TimeOut = 0f;
                            item.TokenLastTime = 0f;
                        }
                        else
                        {
                            item.TokenLastTime = 55f;
                        }
                    }));
                    // Zeroed right after the refresh is requested, so it isn't requested again
                    // every frame while the answer is pending.
                    item.TokenLastTime = 0f;
                }
            }
            // An upload takes a slot whether it is sent now or parked in StartUploadQueue to wait
            // for a token.
            if ((this.WaitUploadQueue.Count != 0) && (this.uploadingcount < this.uploadthreadMax))
            {
                NDCsHttpRequest uploadRequest = this.WaitUploadQueue.Dequeue();
                if ((uploadRequest != null) && !uploadRequest.isAbort)
                {
                    if (!uploadRequest.needInitToken())
                    {
                        uploadRequest.request.Send();
                    }
                    else
                    {
                        this.StartUploadQueue.Add(uploadRequest);
                    }
                    this.uploadingcount++;
                }
            }
            // A download whose download() returns false goes to the back of the queue and is tried
            // again on a later frame; aborted entries are dropped.
            if ((this.WaitDownloadQueue.Count != 0) && (this.downloadcount < this.downloadthreadMax))
            {
                NDCsHttpRequest downloadRequest = this.WaitDownloadQueue.Dequeue();
                if ((downloadRequest != null) && (!downloadRequest.isAbort && !downloadRequest.download()))
                {
                    this.WaitDownloadQueue.Enqueue(downloadRequest);
                }
            }
        }

        /// <summary>
        /// Builds the POST for one chunk over [separateSize*chunk, min(separateSize*(chunk+1),
        /// length)); with length 50,000,000 and separateSize 20,971,520, chunk 2 carries 8,056,960
        /// bytes. The bytes come from the stream's current position, so chunks must be read in
        /// order from 0. When the wrapper is aborted, only chunksize is set, to 0.
        /// </summary>
        private void chunkUpload(NDCsHttpRequest csrequest, Uri url, int chunk, long separateSize, int count, FileStream fs, string fileName, string dstPath, string scope, OnNDRequestFinishedDelegate callback, OnNDUploadProgressDelegate progress, out long chunksize, bool isThreadMode = false)
        {
            if (csrequest.isAbort)
            {
                chunksize = 0L;
            }
            else
            {
                // Each chunk's URL is rebuilt from the wrapper's current TokenInfo, which Update
                // refreshes.
                if (url.PathAndQuery.Contains("token="))
                {
                    RefreshTokenInfo info = csrequest.TokenInfo;
                    url = this.refreshTokenUrlInfo(url, info);
                }
                NDHttpRequest request = new NDHttpRequest(url, HTTPMethods.Post, false, false, callback, progress);
                csrequest.request = request;
                long chunkStart = separateSize * chunk;
                long chunkEnd = separateSize * (chunk + 1L);
                byte[] bytes = new byte[((fs.Length >= chunkEnd) ? chunkEnd : fs.Length) - chunkStart];
                request.downloadCacheFile = fs;
                chunksize = bytes.Length;
                fs.Read(bytes, 0, bytes.Length);
                request.IsKeepAlive = true;
                // Infinite timeouts: a stalled chunk never fails on time alone.
                request.TimeOut = TimeSpan.MaxValue;
                request.ConnectTimeOut = TimeSpan.MaxValue;
                request.AddField("filePath", dstPath);
                request.AddField("scope", scope);
                // size is the whole file length; pos, chunk, chunkSize and chunks place this piece
                // within it.
                request.AddField("size", fs.Length.ToString());
                request.AddBinaryData("file", bytes, fileName);
                request.AddField("pos", chunkStart.ToString());
                request.AddField("chunk", chunk.ToString());
                request.AddField("chunkSize", chunksize.ToString());
                request.AddField("chunks", count.ToString());
                // With isThreadMode true the request is only built, and Update sends it; the chunk
                // callbacks pass false and send at once.
                if (!isThreadMode)
                {
                    request.Send();
                }
            }
        }

        /// <summary>
        /// Doubles chunkSize until the file splits into at most 100 chunks; for example,
        /// 3,000,000,000 bytes with 20,971,520 need one doubling, from 144 chunks to 72.
        /// </summary>
        private long GetChunkSize(long length, long chunkSize)
        {
            if (Math.Ceiling((double) (((double) length) / ((double) chunkSize))) > 100.0)
            {
                chunkSize *= 2L;
                return this.GetChunkSize(length, chunkSize);
            }
            return chunkSize;
        }

        /// <summary>
        /// Rejects zero and negative caps; the new cap only limits the downloads that Update starts
        /// afterwards.
        /// </summary>
        public void SetDownloadThreadMax(int value)
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("downloadthreadMax must be greater than 0!");
            }
            this.downloadthreadMax = value;
        }

        /// <summary>
        /// Same rule for uploads; the cap is checked against uploadingcount in Update.
        /// </summary>
        public void SetUploadThreadMax(int value)
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("uploadthreadMax must be greater than 0!");
            }
            this.uploadthreadMax = value;
        }

        /// <summary>
        /// Reads the whole file into memory and closes the stream before building a single
        /// multipart POST with scope, filePath and the file; nothing is built if the wrapper is
        /// already aborted.
        /// </summary>
        private void smallUpload(NDCsHttpRequest csrequest, Uri url, FileStream fs, string fileName, string dstPath, string scope, OnNDRequestFinishedDelegate callback, OnNDUploadProgressDelegate progress, bool isThreadMode = false)
        {
            if (!csrequest.isAbort)
            {
                NDHttpRequest request = new NDHttpRequest(url, HTTPMethods.Post, false, false, callback, progress);
                csrequest.request = request;
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();
                request.AddField("scope", scope);
                request.AddField("filePath", dstPath);
                request.IsKeepAlive = true;
                request.TimeOut = TimeSpan.MaxValue;
                request.ConnectTimeOut = TimeSpan.MaxValue;
                request.AddBinaryData("file", bytes, fileName);
                if (!isThreadMode)
                {
                    request.Send();
                }
            }
        }

        /// <summary>
        /// Lazily creates a hidden GameObject that survives scene loads and adds this component to
        /// it, so Update runs every frame from the first access on.
        /// </summary>
        public static NDCSModule Instance
        {
            get
            {
                if (m_instance == null)
                {
                    GameObject obj = new GameObject("CS HTTP Delegator");
                    obj.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
                    DontDestroyOnLoad(obj);
                    m_instance = obj.AddComponent<NDCSModule>();
                }
                return m_instance;
            }
        }
    }
}
