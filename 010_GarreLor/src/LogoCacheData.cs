using System;
using ObnoBex;

namespace GarreLor
{
    /// <summary>
    /// A row of the logo index: one cached image of a resource (its kind, camera, size, version and path under the
    /// cache root).
    /// </summary>
    [Table("LogoCache")]
    public class LogoCacheData
    {
        [Column("id")] public string Id { get; set; } = "";
        [Column("resource_id")] public string ResourceId { get; set; } = "";
        [Column("logo_type")] public string LogoType { get; set; } = "";
        [Column("camera_pos")] public string CameraPos { get; set; } = "";
        [Column("lod")] public string LodValue { get; set; } = "";
        [Column("image_size")] public string ImageSizeValue { get; set; } = "";
        [Column("logo_path")] public string LogoPath { get; set; } = "";
        [Column("version")] public string Version { get; set; } = "";
        [Column("create_time")] public DateTime CreateTime { get; set; }

        /// <summary>
        /// Set while checking the index when the file is gone.
        /// </summary>
        public bool invalid;
    }
}
