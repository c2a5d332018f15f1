/*
 * Two file-system helpers: one classifies a path as audio, image or video by the substrings it
 * contains, and the other copies a directory tree. CopyFilesByDir copies the files of one level
 * first, then calls itself for each subdirectory, creating each destination folder as it descends.
 */
using System;
using System.IO;
using System.Linq;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public class FileIOHelper
    {
        /// <summary>
        /// FILE_NONE is -1, so the three real types take the values 0, 1 and 2.
        /// </summary>
        public enum FILE_TYPE
        {
            FILE_NONE = -1,
            FILE_AUDIO,
            FILE_VIDEO,
            FILE_IMAGE
        }
        /// <summary>
        /// 得到文件类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static FILE_TYPE GetFileType(string filePath)
        {
            var tmpFilePath = filePath?.ToLower();
            var fileType = FILE_TYPE.FILE_NONE;
            if (!string.IsNullOrEmpty(tmpFilePath))
            {
                // The tests look for substrings anywhere in the lower-cased path, not only in the
                // extension, and run in the order audio, image, video: "d:/mp4/clip.png" is an
                // image because no audio token matches and "png" is checked before "mp4".
                if (tmpFilePath.Contains("mp3") || tmpFilePath.Contains("m4a"))
                {
                    fileType = FILE_TYPE.FILE_AUDIO;
                }
                else if (tmpFilePath.Contains("png") || tmpFilePath.Contains("jpg") || tmpFilePath.Contains("bmp") ||
                         tmpFilePath.Contains("jpeg"))
                {
                    fileType = FILE_TYPE.FILE_IMAGE;
                }
                else if (tmpFilePath.Contains("mp4") || tmpFilePath.Contains("mov"))
                {
                    fileType = FILE_TYPE.FILE_VIDEO;
                }
            }
            
            return fileType;
        }

        /// <summary>
        /// 复制文件夹（及文件夹下所有子文件夹和文件）
        /// </summary>
        /// <param name="srcDir">源路径</param>
        /// <param name="destDir">复制后的目标路径</param>
        public static void CopyFilesByDir(string srcDir, string destDir)
        {
            //create Dir
            if (string.IsNullOrEmpty(srcDir) || string.IsNullOrEmpty(destDir) || srcDir == destDir)
                return;
            
            DirectoryInfo dir = new DirectoryInfo(srcDir);
            DirectoryInfo destDriDir = new DirectoryInfo(destDir);

            // A missing source directory returns without creating anything at the destination.
            if (!dir.Exists)
                return;
            
            if (!destDriDir.Exists)
                destDriDir.Create();
            
            //create all files
            FileInfo[] fileList = dir.GetFiles();
            if (fileList != null)
            {
                string fileName = string.Empty;
                for (int i = 0; i < fileList.Length; ++i)
                {
                    // A file already present at the destination is skipped, so an existing copy is
                    // not replaced even though File.Copy is given the overwrite flag.
                    fileName = Path.Combine(destDriDir.FullName, fileList[i].Name);
                    //直接将文件复制到目录下
                    if (!File.Exists(fileName) && fileList[i].FullName != fileName)
                        File.Copy(fileList[i].FullName, fileName, true);
                }
            }
            
            //create all dirs
            var dirList = dir.GetDirectories();
            if (dirList != null)
            {
                for (int i = 0; i < dirList.Length; ++i)
                {
                    // Recurses into each subdirectory, joined with the platform's path separator.
                    CopyFilesByDir(dirList[i].FullName, Path.Combine(destDriDir.FullName, dirList[i].Name));
                }
            }
        }
    }
}
