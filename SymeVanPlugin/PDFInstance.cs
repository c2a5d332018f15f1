namespace SymeVanPlugin
{
    /// <summary>
    /// A PDF document on the slides, as the media cache holds it: its file.
    /// </summary>
    public class PDFInstance
    {
        public MediaFileInfo MediaFileInfo { get; set; }
    }
}
