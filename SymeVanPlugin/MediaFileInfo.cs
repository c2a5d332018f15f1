namespace SymeVanPlugin
{
    /// <summary>
    /// Where a document item's file is on disk.
    /// </summary>
    public class MediaFileInfo
    {
        public string FileAbsolutePath { get; set; }
    }
}
