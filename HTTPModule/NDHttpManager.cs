using System;
using System.Collections.Generic;

namespace HTTPModule
{
    /// <summary>
    /// Sends requests and makes download requests.
    /// </summary>
    public class NDHttpManager
    {
        private static NDHttpManager instance;

        public static NDHttpManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NDHttpManager();
                }
                return instance;
            }
        }

        public void SendRequest(NDHttpRequest request)
        {
            request.Send();
        }

        /// <summary>
        /// A request that downloads uri's body to realFile (through a temporary file in savePath, resumed when
        /// isContinue), with the headers given; sent now unless notSendNow (the caller's queue sends it).
        /// </summary>
        public NDHttpRequest inlineDownLoad(Uri uri, Dictionary<string, string> headers, HTTPMethods method, bool isKeepAlive, bool disableCache,
            OnNDRequestFinishedDelegate callback, OnNDDownloadProgressDelegate progress, OnNDAbortDelegate abort, bool isContinue, string savePath,
            string realFile, bool notSendNow)
        {
            NDHttpRequest request = new NDHttpRequest(uri, method, isKeepAlive, disableCache, abort == null ? callback : (req, resp) =>
            {
                if (req.State == HTTPRequestStates.Aborted)
                {
                    abort(req);
                }
                else
                {
                    callback?.Invoke(req, resp);
                }
            });
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    request.SetHeader(header.Key, header.Value);
                }
            }
            request.SetDownload(progress, isContinue, savePath, realFile);
            if (!notSendNow)
            {
                request.Send();
            }
            return request;
        }
    }
}
