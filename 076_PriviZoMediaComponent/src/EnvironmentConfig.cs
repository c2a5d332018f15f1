using System.IO;
using UnityEngine;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Paths of the media component: its two AssetBundles (set by MediaModule.Initialize) and the
    /// temporary folder for captured frames (created on first read).
    /// </summary>
    public class EnvironmentConfig
    {
        public static string ABBundlePath;

        public static string ABStyleModelPath;

        /// <summary>
        /// Whether the editor's video bar offers the frame styles; off, as its style panel starts hidden.
        /// </summary>
        public static bool IsUseMediaStyle;

        public static string TempDirectoryPath
        {
            get
            {
                string path = Path.Combine(Application.temporaryCachePath, "MediaTemp");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
    }
}
