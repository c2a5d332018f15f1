/*
 * Describes one source file of a resource: title, identifier, path, cover URL, file name and size.
 */
#region using

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class SourceEntity
    {
        public string TitleName { get; set; }

        public string Identifier { get; set; }

        public string Path { get; set; }

        public string CoverUrl { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }
    }
}
