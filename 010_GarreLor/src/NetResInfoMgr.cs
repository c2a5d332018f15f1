using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// The resource infos fetched from the NDR repository while they are in use, so one request's steps ask the
    /// server once.
    /// </summary>
    internal class NetResInfoMgr
    {
        private static NetResInfoMgr instance;
        private readonly Dictionary<string, DownloadBody> infos = new Dictionary<string, DownloadBody>();

        public static NetResInfoMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NetResInfoMgr();
                }
                return instance;
            }
        }

        /// <summary>
        /// The info kept for the resource, or null.
        /// </summary>
        public DownloadBody FindResourceInfo(string resourceId)
        {
            lock (infos)
            {
                DownloadBody info;
                return resourceId != null && infos.TryGetValue(resourceId, out info) ? info : null;
            }
        }

        public void AddNetInfo(string resourceId, DownloadBody info)
        {
            lock (infos)
            {
                infos[resourceId] = info;
            }
        }

        public void DeleteNetInfo(string resourceId)
        {
            lock (infos)
            {
                if (resourceId != null)
                {
                    infos.Remove(resourceId);
                }
            }
        }
    }
}
