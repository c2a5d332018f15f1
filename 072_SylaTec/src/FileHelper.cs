/*
 * Reads, writes and copies files under per-platform rules. Reads go through File.ReadAllText on
 * Windows and WWWUtility.LoadTextSync elsewhere. Writes are allowed only on Windows or under the
 * persistent data path. Each method catches and logs exceptions.
 */
using System.Text;
using System.IO;
using System;
using UnityEngine;
namespace SylaTec
{
    /// <summary>
    /// 文件相关功能
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 从path文件读取所有文字，若不存在或出错时，返回string.Empty
        /// </summary>
        public static string ReadAllText(string path)
        {
            // Returned unchanged when the read fails or is skipped. On Android the existence check
            // is skipped and a read is attempted anyway; elsewhere a missing file yields this
            // empty string.
            string msg = string.Empty;
            // 若从文件读取
            if (File.Exists(path) || PlatformUtility.IsAndroid)
            {
                try
                {
                    // 若是Windows平台
                    if (PlatformUtility.IsWindows)
                    {
                        msg = File.ReadAllText(path);

                    }
                    else
                    {
                        msg = WWWUtility.LoadTextSync(path);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
            return msg;
        }

        /// <summary>
        /// 将msg内容写入到path中
        /// </summary>
        /// <param name="path"></param>
        /// <param name="msg"></param>
        public static void WriteAllText(string path, string msg)
        {
            // Null or empty content is not written, so this cannot create an empty file.
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(msg)) return;
            if (PlatformUtility.IsWindows || path.Contains(Application.persistentDataPath))
            {
                try
                {
                    string dir = Path.GetDirectoryName(path);
                    // A bare file name has no directory part, and then nothing is written.
                    if (!string.IsNullOrEmpty(dir))
                    {
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        // Encoding.UTF8.GetBytes adds no byte-order mark, so the file is UTF-8
                        // without one.
                        File.WriteAllBytes(path, Encoding.UTF8.GetBytes(msg));
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
            else
            {
                LogHelper.LogError("FileHelper 未支持保存文件方式");
            }
        }

        public static void CopyDirectory(string sourceDirPath, string saveDirPath, bool overwrite = false)
        {
            if (string.IsNullOrEmpty(sourceDirPath) || string.IsNullOrEmpty(saveDirPath))
            {
                return;
            }
            try
            {
                if (!Directory.Exists(saveDirPath))
                {
                    Directory.CreateDirectory(saveDirPath);
                }
                //获取所有文件名称
                string[] fileNames = Directory.GetFiles(sourceDirPath);
                foreach (string sourceFilePath in fileNames)
                {
                    string destFilePath = Path.Combine(saveDirPath, Path.GetFileName(sourceFilePath));
                    // Without overwrite, an existing destination file is kept; with it, the copy
                    // replaces the file.
                    if (overwrite || !File.Exists(destFilePath))
                    {
                        File.Copy(sourceFilePath, destFilePath, true);
                    }
                }
                //获取所有文件夹名称
                string[] dirNames = Directory.GetDirectories(sourceDirPath);
                foreach (string sourceDir in dirNames)
                {
                    // Recurses into each subdirectory with the same flag, so src/a/b.txt lands in
                    // dest/a/b.txt. An error inside a subdirectory is logged by that call, and
                    // this loop moves on to the next one.
                    CopyDirectory(sourceDir, Path.Combine(saveDirPath, Path.GetFileName(sourceDir)), overwrite);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
            }

        }
    }
}
