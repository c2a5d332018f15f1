namespace GarreLor
{
    /// <summary>
    /// The result of a download: where the file is in the cache, or the error.
    /// </summary>
    public class DownloadData
    {
        public string TaskID = "";
        public string Id = "";
        public string ResourceId = "";
        public LODValue Lod;
        public ResStyle resStyle;
        public string Version = "";
        public string LocalPath = "";
        public string Platform = "";
        public string VrLifeCategory = "";
        public string Error = "";
        public ResFactoryErrorCode ErrorCode;

        /// <summary>
        /// True when the file came from the cache and is the server's newest (nothing was downloaded).
        /// </summary>
        public bool isLocalNew;

        public DownloadData()
        {
        }

        public DownloadData(string id, string resourceId, LODValue lod, string version, string localPath, string error,
            ResStyle style = ResStyle.NONE, bool isLocalNew = false, string platform = "", string category = "")
        {
            Id = id;
            ResourceId = resourceId;
            Lod = lod;
            Version = version;
            LocalPath = localPath;
            Error = error;
            resStyle = style;
            this.isLocalNew = isLocalNew;
            Platform = platform;
            VrLifeCategory = category;
        }

        /// <summary>
        /// The result of a finished download.
        /// </summary>
        internal DownloadData(DownloadInfo info)
            : this(info.Id, info.ResourceId, info.Lod, info.Version, info.LocalPath, info.Error, info.ResStyle, false, info.Platform, info.VrLifeCategory)
        {
            TaskID = info.TaskID;
        }
    }
}
