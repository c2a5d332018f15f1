using System.IO;

namespace GarreLor
{
    /// <summary>
    /// One file being downloaded from the content server: what it is, where it goes, and who waits for it.
    /// </summary>
    internal class DownloadInfo
    {
        public string TaskID = "";
        public string Id = "";
        public string ResourceId = "";
        public string VrLifeCategory = "";
        public string Platform = "";
        public string Version = "";
        public string UnityVersion = "";
        public LODValue Lod;
        public ResStyle ResStyle;
        public bool ExactMatch;
        public FileType FileType = FileType.Resource;
        public LogoModel logoModel;

        /// <summary>
        /// The address on the content server.
        /// </summary>
        public string Url = "";

        /// <summary>
        /// The cache folder the file goes to, and the file there.
        /// </summary>
        public string LocalFloder = "";
        public string LocalPath = "";

        public string Error = "";

        public DownloadMgr.DownloadFinished DownloadFinishCallback;
        public DownloadProgress downloadProgress;

        public DownloadInfo(string id)
        {
            Id = id;
        }

        public DownloadInfo(string taskID, string id, string resourceId, string localFloder, string category, string platform, string version,
            LODValue lod, ResStyle style, bool exactMatch)
        {
            TaskID = taskID;
            Id = id;
            ResourceId = resourceId;
            LocalFloder = localFloder;
            VrLifeCategory = category;
            Platform = platform;
            Version = version;
            Lod = lod;
            ResStyle = style;
            ExactMatch = exactMatch;
        }

        /// <summary>
        /// The name of the file in the cache folder: the variant it is, with the extension of the file on the server
        /// (one file per resource variant, so a newer version replaces the older); for a download by address, the
        /// address's last part.
        /// </summary>
        public string FileName
        {
            get
            {
                string address = Url ?? "";
                if (string.IsNullOrEmpty(ResourceId))
                {
                    return address.Substring(address.LastIndexOf('/') + 1);
                }
                int query = address.IndexOf('?');
                string extension = Path.GetExtension(query < 0 ? address : address.Substring(0, query));
                if (FileType == FileType.Logo && logoModel != null)
                {
                    return string.Format("{0}_{1}_{2}_{3}_{4}{5}", ResourceId, logoModel.MultiLogoType, logoModel.CameraPosition, logoModel.SizeValue,
                        logoModel.ImageSizeValue, extension);
                }
                return string.Format("{0}_{1}_{2}_{3}_{4}{5}", ResourceId, VrLifeCategory, Platform, Lod, ResStyle, extension);
            }
        }

        /// <summary>
        /// Whether other asks for the same file (so it waits for this download instead of starting one).
        /// </summary>
        public bool IsSameResource(DownloadInfo other)
        {
            if (other == null || other.FileType != FileType || other.ResourceId != ResourceId)
            {
                return false;
            }
            if (FileType == FileType.Logo)
            {
                return logoModel != null && other.logoModel != null && other.logoModel.MultiLogoType == logoModel.MultiLogoType
                    && other.logoModel.CameraPosition == logoModel.CameraPosition && other.logoModel.SizeValue == logoModel.SizeValue
                    && other.logoModel.ImageSizeValue == logoModel.ImageSizeValue;
            }
            return other.VrLifeCategory == VrLifeCategory && other.Lod == Lod && other.ResStyle == ResStyle && other.ExactMatch == ExactMatch;
        }

        public bool IsSameUrl(DownloadInfo other)
        {
            return other != null && !string.IsNullOrEmpty(Url) && other.Url == Url;
        }
    }
}
