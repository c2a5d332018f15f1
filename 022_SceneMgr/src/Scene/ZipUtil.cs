using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using SceneMgr;

namespace Scene
{
    /// <summary>
    /// Zips or unzips a package on a worker thread and reports to its ZipController, whose Update
    /// raises the result on the main thread.
    /// </summary>
    internal class ZipUtil
    {
        internal ZipController zipController;

        /// <summary>
        /// 异步解压：zipFile 解到 destDir
        /// </summary>
        public void StartUnZipFile(string zipFile, string destDir)
        {
            new Thread(() =>
            {
                bool success = false;
                try
                {
                    Directory.CreateDirectory(destDir);
                    new FastZip().ExtractZip(zipFile, destDir, null);
                    success = true;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("UnZip " + zipFile + " failed: " + ex.Message);
                }
                zipController.IsLoadPackageSuccess = success;
                zipController.IsFinished = true;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 异步压缩：srcDir 下的文件压成 zipFile
        /// </summary>
        public void StartCompress(string srcDir, string zipFile)
        {
            new Thread(() =>
            {
                bool success = false;
                try
                {
                    new FastZip().CreateZip(zipFile, srcDir, true, null);
                    success = true;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Compress " + srcDir + " failed: " + ex.Message);
                }
                zipController.IsSavePackageSuccess = success;
                zipController.IsFinished = true;
            }) { IsBackground = true }.Start();
        }
    }
}
