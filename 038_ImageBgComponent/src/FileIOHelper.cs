using System;
using System.IO;

namespace ImageBgComponent
{
    public class FileIOHelper
    {
        public enum FILE_TYPE
        {
            FILE_NONE = -1,
            FILE_AUDIO,
            FILE_VIDEO,
            FILE_IMAGE
        }

        /// <summary>
        /// Matches substrings anywhere in the lowercased path, not just the extension, and the
        /// first match wins. Example: "mp3_clip.png" is classed as audio. Null or empty input gives
        /// FILE_NONE.
        /// </summary>
        public static FILE_TYPE GetFileType(string filePath)
        {
            string text = filePath?.ToLower();
            FILE_TYPE result = FILE_TYPE.FILE_NONE;
            if (!string.IsNullOrEmpty(text))
            {
                if (text.Contains("mp3") || text.Contains("m4a"))
                {
                    result = FILE_TYPE.FILE_AUDIO;
                }
                else if (text.Contains("png") || text.Contains("jpg") || text.Contains("bmp") || text.Contains("jpeg"))
                {
                    result = FILE_TYPE.FILE_IMAGE;
                }
                else if (text.Contains("mp4") || text.Contains("mov"))
                {
                    result = FILE_TYPE.FILE_VIDEO;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies recursively and never overwrites a file that already exists at the destination.
        /// Existing destination files are left as they are.
        /// </summary>
        public static void CopyFilesByDir(string srcDir, string destDir)
        {
            if (string.IsNullOrEmpty(srcDir) || string.IsNullOrEmpty(destDir) || srcDir == destDir)
            {
                return;
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(srcDir);
            DirectoryInfo directoryInfo2 = new DirectoryInfo(destDir);
            if (!directoryInfo.Exists)
            {
                return;
            }
            if (!directoryInfo2.Exists)
            {
                directoryInfo2.Create();
            }
            FileInfo[] files = directoryInfo.GetFiles();
            if (files != null)
            {
                string text = string.Empty;
                for (int i = 0; i < files.Length; i++)
                {
                    // Joined with the platform's path separator.
                    text = Path.Combine(directoryInfo2.FullName, files[i].Name);
                    if (!File.Exists(text) && files[i].FullName != text)
                    {
                        File.Copy(files[i].FullName, text, true);
                    }
                }
            }
            DirectoryInfo[] directories = directoryInfo.GetDirectories();
            if (directories != null)
            {
                for (int j = 0; j < directories.Length; j++)
                {
                    CopyFilesByDir(directories[j].FullName, Path.Combine(directoryInfo2.FullName, directories[j].Name));
                }
            }
        }
    }
}
