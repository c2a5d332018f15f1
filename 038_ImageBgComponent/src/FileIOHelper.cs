/*
 * Helps with file handling: it classifies a path as audio, image or video by searching it for
 * extension text, and it copies a directory tree into another folder without replacing files
 * already there.
 */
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

        public static FILE_TYPE GetFileType(string filePath)
        {
            // A null or empty path yields FILE_NONE; matching ignores case because the path is
            // lowered first.
            string lowerPath = filePath?.ToLower();
            FILE_TYPE result = FILE_TYPE.FILE_NONE;
            if (!string.IsNullOrEmpty(lowerPath))
            {
                // Substrings are searched anywhere in the path, in the order audio, image, video,
                // so "clip.mp3.png" counts as audio.
                if (lowerPath.Contains("mp3") || lowerPath.Contains("m4a"))
                {
                    result = FILE_TYPE.FILE_AUDIO;
                }
                else if (lowerPath.Contains("png") || lowerPath.Contains("jpg") || lowerPath.Contains("bmp") || lowerPath.Contains("jpeg"))
                {
                    result = FILE_TYPE.FILE_IMAGE;
                }
                else if (lowerPath.Contains("mp4") || lowerPath.Contains("mov"))
                {
                    result = FILE_TYPE.FILE_VIDEO;
                }
            }
            return result;
        }

        public static void CopyFilesByDir(string srcDir, string destDir)
        {
            // Returns without doing anything when either argument is empty, when the two strings
            // are equal, or, below, when the source folder is missing.
            if (string.IsNullOrEmpty(srcDir) || string.IsNullOrEmpty(destDir) || srcDir == destDir)
            {
                return;
            }
            DirectoryInfo srcDirectoryInfo = new DirectoryInfo(srcDir);
            DirectoryInfo destDirectoryInfo = new DirectoryInfo(destDir);
            if (!srcDirectoryInfo.Exists)
            {
                return;
            }
            if (!destDirectoryInfo.Exists)
            {
                destDirectoryInfo.Create();
            }
            FileInfo[] files = srcDirectoryInfo.GetFiles();
            if (files != null)
            {
                string destFile = string.Empty;
                for (int i = 0; i < files.Length; i++)
                {
                    // Joined with the platform's path separator.
                    destFile = Path.Combine(destDirectoryInfo.FullName, files[i].Name);
                    // Files already present at the destination are skipped and keep their content;
                    // only names not yet there are copied.
                    if (!File.Exists(destFile) && files[i].FullName != destFile)
                    {
                        File.Copy(files[i].FullName, destFile, true);
                    }
                }
            }
            DirectoryInfo[] directories = srcDirectoryInfo.GetDirectories();
            if (directories != null)
            {
                for (int j = 0; j < directories.Length; j++)
                {
                    // Recurses into each subfolder, recreating the same relative structure under
                    // the destination; each recursive call creates its own destination folder.
                    CopyFilesByDir(directories[j].FullName, Path.Combine(destDirectoryInfo.FullName, directories[j].Name));
                }
            }
        }
    }
}
