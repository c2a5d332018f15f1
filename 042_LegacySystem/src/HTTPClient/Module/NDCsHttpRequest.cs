using System;
using System.Collections.Generic;
using System.IO;
using HTTPModule;

namespace HTTPClient.Module
{
    /// <summary>
    /// One transfer of NDCSModule's queues: its current request, how it is stopped, and for uploads the token of the
    /// address.
    /// </summary>
    public class NDCsHttpRequest
    {
        public NDHttpRequest request;
        public OnNDAbortDelegate abort;
        public OnNDDownloadProgressDelegate progress;
        public bool isAbort;

        /// <summary>
        /// A download resumed from what an earlier try left in SavePath.
        /// </summary>
        public bool IsContinue;
        public string SavePath;

        // Uploads waiting for a token (StartUploadQueue): its age and the time waited, in seconds.
        public RefreshTokenInfo TokenInfo = new RefreshTokenInfo();
        public float TokenLastTime;
        public float TimeOut;
        public bool isNeed;

        private bool started;

        /// <summary>
        /// The file this download writes (downloads of one file share progress and run one at a time).
        /// </summary>
        public string continueKey
        {
            get { return request == null ? "" : request.TempFile; }
        }

        /// <summary>
        /// Starts the download when a slot is free; false while another download of the same file runs.
        /// </summary>
        public bool download()
        {
            NDCSModule module = NDCSModule.Instance;
            if (IsContinue)
            {
                if (module.DoingContinue.Contains(continueKey))
                {
                    return false;
                }
                module.DoingContinue.Add(continueKey);
            }
            module.downloadcount++;
            started = true;
            request.Send();
            return true;
        }

        /// <summary>
        /// The download ended: the next one of the same file may start.
        /// </summary>
        public void DoneForNext()
        {
            NDCSModule module = NDCSModule.Instance;
            module.DoingContinue.Remove(continueKey);
            List<NDCsHttpRequest> same;
            if (module.sameContinue.TryGetValue(continueKey, out same))
            {
                same.Remove(this);
                if (same.Count == 0)
                {
                    module.sameContinue.Remove(continueKey);
                }
            }
        }

        /// <summary>
        /// The upload ended: it no longer waits for a token.
        /// </summary>
        public void remove()
        {
            NDCSModule.Instance.StartUploadQueue.Remove(this);
        }

        /// <summary>
        /// Stops the transfer; its abort callback runs once.
        /// </summary>
        public void Abort()
        {
            if (isAbort)
            {
                return;
            }
            if (!started && IsDownload)
            {
                // The abort callback frees a download slot that a queued download has not taken yet.
                NDCSModule.Instance.downloadcount++;
            }
            abort?.Invoke(request);
            isAbort = true;
            if (request != null)
            {
                request.Abort();
            }
        }

        /// <summary>
        /// Deletes what the download left in its temporary file.
        /// </summary>
        public void ClearCache()
        {
            if (request != null && SavePath != null && File.Exists(request.TempFile))
            {
                File.Delete(request.TempFile);
            }
        }

        /// <summary>
        /// Whether the upload address needs a new token before it is sent.
        /// </summary>
        public bool needInitToken()
        {
            return isNeed && request != null && request.uri.Query.Contains("token=");
        }

        /// <summary>
        /// Asks for a new upload token. The uploads of this program carry a session rather than a token, and no token
        /// service is named: the answer is none (so NDCSModule asks again a few seconds later).
        /// </summary>
        public void refreshToken(Action<string, string, string> finished)
        {
            finished(null, null, null);
        }

        private bool IsDownload
        {
            get { return SavePath != null; }
        }
    }
}
