using System.Collections.Generic;
using HTTPClient.Module;

namespace GarreLor
{
    /// <summary>
    /// One item of a download task: what is fetched, its state, its bytes so far and its transfers on the content
    /// server (to abort them).
    /// </summary>
    internal class ResDownloadTask
    {
        public string ID;
        public ResDownloadStatus Status = ResDownloadStatus.Request;
        public double downloadedBytes;
        public ResParameter ResParamenterGet = new ResParameter();
        private readonly List<NDCsHttpRequest> csRequests = new List<NDCsHttpRequest>();

        public ResDownloadTask(string id)
        {
            ID = id;
        }

        public void AddNDCsHttpRequest(NDCsHttpRequest request)
        {
            csRequests.Add(request);
        }

        public void Abort()
        {
            foreach (NDCsHttpRequest request in csRequests)
            {
                request.Abort();
            }
        }

        public void ClearCache()
        {
            foreach (NDCsHttpRequest request in csRequests)
            {
                request.ClearCache();
            }
        }
    }
}
