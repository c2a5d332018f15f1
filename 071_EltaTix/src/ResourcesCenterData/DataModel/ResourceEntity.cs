/*
 * Resource record with PascalCase members holding identity, preview images, source files, tag
 * flags, local paths and media durations.
 */
#region using

using System.Collections.Generic;

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ResourceEntity
    {
        public string Identifier { get; set; }

        public string Title { get; set; }

        public string Sponsor { get; set; }
        
        public string Author { get; set; }

        public List<string> Previews { get; set; }
        
        public List<string> PreviewsSmall { get; set; }
        
        public string CoverUrl { get; set; }
        
        /// <summary>
        /// Source files keyed by a string, each described by a SourceEntity.
        /// </summary>
        public Dictionary<string, SourceEntity> Source { get; set; }

        /// <summary>
        /// These are plain fields, unlike the surrounding properties; they start as null or false.
        /// </summary>
        public string FormatType;

        public string SubjectToolLocalPath;
        
        public bool IsNewTag;
        
        public bool IsHotTag;
        
        public bool IsFineTag;
        
        public string WordcardToolPath;
        
        public string WordcardResPath;
        
        public string ResourceLocalPath;
        
        public long VideoDuration { get; set; }
        
        public long AudioDuration { get; set; }

        /// <summary>
        /// Reuses the nested CategoriesInfo type from ResourceOriginalEntity.
        /// </summary>
        public List<ResourceOriginalEntity.CategoriesInfo> PPtps { get; set; }
        
        public long TotalSourceSize { get; set; } //资源的文件大小
    }
}
