/*
 * Zips a list of log files on a BaseThread worker and hands the zip path back to Unity's main
 * thread through Loom.SendToUnity, where CompressCallBack runs. It also reads a finished zip into
 * memory and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ND3DPPTCommon;

namespace EltaTix
{
    class LogFile : BaseThread
    {
        string _logPath;
        public Action<string> CompressCallBack;
        List<string> _unUploadFileList;
        public LogFile(string threadID, string logPath, List<string> unUploadFileList) : base(threadID)
        {
            _logPath = logPath;
            _unUploadFileList = unUploadFileList;
        }

        protected override void Main()
        {
            try
            {
                // If compression throws, the exception is swallowed and MainThreadCallBack is
                // never queued.
                string zipPath = CompressLog2Zip(_logPath, _unUploadFileList);
                Loom.SendToUnity(MainThreadCallBack, zipPath);
            }
            catch (Exception ex)
            {

            }
        }

        void MainThreadCallBack(object arg)
        {
            if (CompressCallBack != null)
            {
                CompressCallBack((string)arg);
            }
        }

        string CompressLog2Zip(string logPath,List<string> unUploadFileList)
        {
            string zipFileName = "";
            // An empty list returns an empty path, which the caller treats as failure.
            if (unUploadFileList.Count == 0)
            {
                return zipFileName;
            }
            // Named by the day in the pattern yyyy.MM.dd_userLog.zip, so every zip made on the
            // same day gets the same path.
            string fileName = DateTime.Now.ToString("yyyy.MM.dd") + "_userLog";
            zipFileName = string.Format("{0}\\{1}.zip", logPath, fileName);
            bool isSuccess = CompressZip.CompressMulti(unUploadFileList, zipFileName);
            if (isSuccess)
            {
                return zipFileName;
            }
            return string.Empty;
        }

        public void DeleteZip(string zipPath)
        {
            if (File.Exists(zipPath))
            {
                LogHelper.Log("上传完成，删除zip包");
                File.Delete(zipPath);
            }
        }

        public byte[] GetZipByte(string filePath)
        {
            // Reads the whole file with a single Read call.
            FileStream sr = new FileStream(filePath, FileMode.Open);
            byte[] inbyteArray = new byte[sr.Length];
            sr.Read(inbyteArray, 0, inbyteArray.Length);
            sr.Close();
            return inbyteArray;
        }
    }
}
