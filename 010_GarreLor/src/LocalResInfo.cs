namespace GarreLor
{
    /// <summary>
    /// A local file saved into the cache: the resource id it got and its file in the cache.
    /// </summary>
    public class LocalResInfo
    {
        public string m_ResourceId;
        public string m_filePath;
        public LODValue m_Lod;
        public ResStyle m_Style;
        public string m_Category = "";

        public LocalResInfo(string resourceId, string filePath, BasicModel model)
        {
            m_ResourceId = resourceId;
            m_filePath = filePath;
            m_Lod = model.Lod;
            m_Style = model.resStyle;
            m_Category = model.Category;
        }
    }
}
