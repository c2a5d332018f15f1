using System;
using ObnoBex;

namespace GarreLor
{
    /// <summary>
    /// A row of the cache index: one cached file of a resource (its variant, version and path under the cache root).
    /// </summary>
    [Table("FileCache")]
    public class FileCacheData
    {
        [Column("id")] public string Id { get; set; } = "";
        [Column("resource_id")] public string ResourceId { get; set; } = "";
        [Column("lod")] public string LodValue { get; set; } = "";
        [Column("res_style")] public string StyleValue { get; set; } = "";
        [Column("category")] public string Category { get; set; } = "";
        [Column("platform")] public string Platform { get; set; } = "";
        [Column("file_path")] public string FilePath { get; set; } = "";
        [Column("version")] public string Version { get; set; } = "";
        [Column("md5")] public string Md5Code { get; set; } = "";
        [Column("create_time")] public DateTime CreateTime { get; set; }
        [Column("isLocal")] public bool IsLocal { get; set; }
        [Column("isLogo")] public bool IsLogo { get; set; }

        /// <summary>
        /// Set while checking the index when the file is gone.
        /// </summary>
        public bool invalid;
    }
}
