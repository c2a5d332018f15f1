using System;

namespace GarreLor
{
    /// <summary>
    /// Describes one resource file: the resource id (or, for a local file to be saved into the cache, its path), the
    /// variant (LOD, style, file category, platform, version) and how strictly a cached copy must match it.
    /// </summary>
    public class BasicModel
    {
        public string ResourceId;
        public LODValue Lod;
        public ResStyle resStyle;
        public string Category = "";
        public string Platform = "";
        public string Version = "";
        public bool ExactMatch;

        /// <summary>
        /// The local file of the resource: the source when it is saved into the cache, the cached file afterwards.
        /// </summary>
        public string FilePath;

        public BasicModel()
        {
        }

        public BasicModel(string resourceId, LODValue lod, ResStyle style = ResStyle.NONE, string category = "")
        {
            ResourceId = resourceId;
            FilePath = resourceId;
            Lod = lod;
            resStyle = style;
            Category = category ?? "";
        }

        public BasicModel(string resourceId, LODValue lod, ResStyle style, FileCategory category, bool exactMatch = false)
            : this(resourceId, lod, style, category.ToString())
        {
            ExactMatch = exactMatch;
        }

        /// <summary>
        /// The model of a file saved into the cache.
        /// </summary>
        public BasicModel(LocalResInfo res)
            : this(res.m_ResourceId, res.m_Lod, res.m_Style, res.m_Category)
        {
            FilePath = res.m_filePath;
        }

        public override bool Equals(object obj)
        {
            BasicModel other = obj as BasicModel;
            return other != null && other.GetType() == GetType() && other.ResourceId == ResourceId && other.Lod == Lod
                && other.resStyle == resStyle && other.Category == Category && other.FilePath == FilePath;
        }

        public override int GetHashCode()
        {
            return (ResourceId ?? "").GetHashCode() ^ (int)Lod ^ ((int)resStyle << 4) ^ (Category ?? "").GetHashCode();
        }
    }
}
