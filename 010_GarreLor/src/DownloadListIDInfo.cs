using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// The dependencies read from a resource's info, and whether every id was well formed.
    /// </summary>
    internal class DownloadListIDInfo
    {
        public List<DownloadModel> ListID = new List<DownloadModel>();
        public bool isSuccess;
    }
}
