namespace GarreLor
{
    /// <summary>
    /// A resource file to download: a BasicModel with the id of its download task item.
    /// </summary>
    public class DownloadModel : BasicModel
    {
        /// <summary>
        /// The id of the item in its download task (set by ResFactory for each request).
        /// </summary>
        public string Id = "";

        /// <summary>
        /// A pre-download hands back the cached copy at once when set (the "always download" flag of its items).
        /// </summary>
        public bool bPreDownUseReturnRes;

        public DownloadModel()
        {
        }

        public DownloadModel(string resourceId, LODValue lod, ResStyle style, string category)
            : base(resourceId, lod, style, category)
        {
        }

        public DownloadModel(string resourceId, LODValue lod, ResStyle style, FileCategory category, bool exactMatch = false)
            : base(resourceId, lod, style, category, exactMatch)
        {
        }

        /// <summary>
        /// The file category on the server (FileCategory's name; empty or NONE for the resource file itself).
        /// </summary>
        public string VrLifeCategory
        {
            get { return Category; }
            set { Category = value; }
        }
    }
}
