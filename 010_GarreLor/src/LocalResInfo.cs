namespace GarreLor
{
    /// <summary>
    /// A local file saved into the cache: the resource id it got, its file in the cache and the file it was saved from.
    /// </summary>
    public class LocalResInfo
    {
        public string m_ResourceId;
        public string m_filePath;
        public string m_SourceResPath;
        public LODValue m_Lod;
        public ResStyle m_Style;
        public string m_Category = "";

        public LocalResInfo(string resourceId, string filePath, BasicModel model)
        {
            m_ResourceId = resourceId;
            m_filePath = filePath;
            m_SourceResPath = model.FilePath;
            m_Lod = model.Lod;
            m_Style = model.resStyle;
            m_Category = model.Category;
        }
    }
}
