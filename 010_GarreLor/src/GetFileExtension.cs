using System.IO;

namespace GarreLor
{
    /// <summary>
    /// File name helpers.
    /// </summary>
    internal static class GetFileExtension
    {
        /// <summary>
        /// The extension of the path with its dot (".prefab"), or "" when it has none.
        /// </summary>
        public static string GetExtensionName(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : Path.GetExtension(path);
        }
    }
}
