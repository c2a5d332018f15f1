namespace PriviZo.Network.ContentManager
{
    /// <summary>
    /// downloaded is the byte offset already on disk used for a resume request; ignoreDownloaded
    /// forces a full download.
    /// </summary>
    public class DownloadUrlClass
    {
        public string url;
        public string fileSavePath;
        public int downloaded;
        public int index;
        public bool ignoreDownloaded;
    }
}
