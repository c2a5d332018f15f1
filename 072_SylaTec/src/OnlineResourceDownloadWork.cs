/*
 * Looks up one resource by its Guid and, when the lookup allows, downloads it into SavePath as a
 * queue Work. The search callback completes the work at once if nothing is downloaded. Otherwise
 * completion waits for the download's OnDownloadCompleted event.
 */
using System.Collections.Generic;
using ND3DPPTCommon;

namespace SylaTec
{
    public class OnlineResourceDownloadWork : Work
    {
        public string SavePath;
        /// <summary>
        /// Set only when a download was started. It tells waiters that a download ran, not that it
        /// succeeded.
        /// </summary>
        public bool IsDownload = false;
        public override void Do()
        {
            base.Do();
            PrivateResourcesManager.Instance.SearchResources(new PrivateResourcesManager.SearchArgs
            {
                moreFilter = new PrivateResourcesManager.Filter
                {
                    Identifiers = new List<string>()
                    {
                        Guid
                    }
                },
                callback = (searchArgs, result) =>
                {
                    if (searchArgs.success && result?.items?.Count > 0)
                    {
                        // Only the first search hit is used.
                        var resourceData = result.items[0];
                        if (PrivateResourcesManager.Instance.HasLatestRes(SavePath,resourceData,"source"))
                        {
                            var downloadArgs = PrivateResourcesManager.Instance.GetDownloadArgs(SavePath,resourceData,"source");
                            if (downloadArgs != null)
                            {
                                IsDownload = true;
                                downloadArgs.OnDownloadCompleted += OnDownloadCompleted;
                                PrivateResourcesManager.Instance.CreateDownload(downloadArgs, false);
                            }
                        }
                    }
                    // Covers a failed search, no hits, HasLatestRes returning false, and null
                    // download args.
                    if (!IsDownload)
                    {
                        Complete();
                    }
                }
            });
        }
        
        protected void OnDownloadCompleted(DownloadArgs downloadArgs)
        {
            Complete();
        }
    }
}
