/*
 * Collects this year's .log files from the log folder, zips those not yet recorded as uploaded,
 * and posts the zip with the version and OS name. It then raises a success, failure or
 * nothing-to-upload event. Uploaded paths are kept in PlayerPrefs under one key as a
 * newline-joined list, reloaded before each upload. Compression runs on a LogFile thread. Its
 * main-thread callback posts the bytes, deletes the zip and aborts the thread, and the HTTP
 * callback picks the final event. ClearUnusedLogFile separately deletes logs whose names sort
 * before the date thirty days ago.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;
using ND3DPPTCommon;

namespace EltaTix
{
    class UserOperationLog
    {
        /// <summary>
        /// 10 × 1024 × 1024 bytes. Logs of this size or larger are skipped, as are empty ones.
        /// </summary>
        const int MaxFileLength = 10485760;
        /// <summary>
        /// Number of days of logs that DeleteFilePerFrame keeps.
        /// </summary>
        const int ClearInterval = 30;
        const string LOGKEY = "UserOperationLogKEY";
        // The log server's address: LOG_UPLOAD of the network settings file (HelperNetUrl.ini).
        static string UpLoadURL { get { PriviZo.Network.UrlManager.GetCsUrl(PriviZo.Network.UrlManager.CsUriType.None); return PriviZo.Network.UrlManager.dicNet["LOG_UPLOAD"]; } }
        LogFile _logfile;
        string LogPath
        {
            get
            {
                return PublicSettingManager.Instance.LogPath;
            }
        }
        /// <summary>
        /// Full paths of candidate logs, kept index-aligned with _allLostFileNameList, which holds
        /// the same files' names without ".log".
        /// </summary>
        List<string> _allLogFileList = new List<string>();
        List<string> _allLostFileNameList = new List<string>();
        List<string> _unUploadFileList = new List<string>();
        /// <summary>
        /// Paths already recorded as uploaded, loaded from PlayerPrefs by DeSerializationRecord.
        /// </summary>
        List<string> _historyFileList = new List<string>();
        string _serverVersion;
        public event Action UpLoadSuccessEvent;
        public event Action UpLoadFailedEvent;
        public event Action UpLoadNoneEvent;
        public void UploadFile(string serverVersion)
        {
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.LogoMenu_AboutUs_UploadLog]);
            _serverVersion = serverVersion;
            Task.CreateTask(UploadFileTask(), true);
        }

        public void ClearUnusedLogFile()
        {
            Task.CreateTask(DeleteFilePerFrame(), true);
        }

        IEnumerator UploadFileTask()
        {
            GetAllLogFileList();
            yield return new WaitForEndOfFrame();
            DeSerializationRecord();
            GetUnLoadedLogFileList();
            if (_unUploadFileList.Count == 0)
            {
                if (UpLoadNoneEvent != null)
                {
                    UpLoadNoneEvent();
                }
            }
            else
            {
                string threadId = "100000";
                // The LogFile gets the same list instance that GetUnLoadedLogFileList filled.
                _logfile = new LogFile(threadId, LogPath, _unUploadFileList);
                _logfile.Run();
                _logfile.CompressCallBack += CompressCallBack;
                LogHelper.Log("log文件夹路径为 " + LogPath);
            }
        }

        void CompressCallBack(string zipPath)
        {
            LogHelper.Log("日志压缩完成，开始上传");
            if (!string.IsNullOrEmpty(zipPath))
            {
                // The zip is deleted as soon as its bytes are read, before the post completes.
                PostLogFile(_logfile.GetZipByte(zipPath));
                _logfile.DeleteZip(zipPath);
            }
            else
            {
                if (UpLoadFailedEvent != null)
                {
                    UpLoadFailedEvent();
                }
            }
            // The worker thread is aborted whatever the outcome.
            _logfile.Abort();
        }

        IEnumerator DeleteFilePerFrame()
        {
            GetAllLogFileList();
            //启动5s才删除日志
            yield return new WaitForSeconds(5);
            // With nothing to clean, the coroutine yields once and then continues, and the loop
            // below does nothing.
            if (_allLostFileNameList.Count == 0)
            {
                LogHelper.Log("没有可以清理的日志");
                yield return null;
            }
            DateTime nowTime = DateTime.Now;
            string currentDate = nowTime.ToString("yyyyMMdd");
            // Cutoff in yyyyMMdd form, ClearInterval days before today.
            string lastDate = nowTime.AddDays(-ClearInterval).ToString("yyyyMMdd");
            int count = _allLostFileNameList.Count;
            // Walks backward so that RemoveAt on _allLogFileList keeps the lower indices aligned
            // with _allLostFileNameList.
            for (int i = count - 1; i >= 0; i--)
            {
                string key = _allLostFileNameList[i];
                // Plain string comparison, so only names in yyyyMMdd form compare as dates. For
                // example, a name from 31 days ago sorts before the cutoff and is deleted.
                int comparison = lastDate.CompareTo(_allLostFileNameList[i]);
                if (comparison > 0)
                {
                    File.Delete(_allLogFileList[i]);
                    _allLogFileList.RemoveAt(i);
                }
            }

            yield return null;
        }

        void PostLogFile(byte[] data)
        {
            // Null data is reported as success without posting anything.
            if (data == null)
            {
                if (UpLoadSuccessEvent != null)
                {
                    UpLoadSuccessEvent();
                }
                return;
            }
            // Upload name in the pattern yyyy.MM.dd HH.mm.ss_userLog.zip, passed to the form as
            // the file part's name.
            string zipName = DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + "_userLog.zip";
            Dictionary<string, object> formFiled = new Dictionary<string, object>();
            formFiled.Add("file", data);
            formFiled.Add("version", _serverVersion);
            formFiled.Add("OSVersion", GetOSVersion());

            SeverManager.PostRequest(UpLoadURL, formFiled, (obj) =>
            {
                OnRequestFinishedCallBack(obj);
            }, ResponseTypeInfo.TEXT, zipName);
        }

        void OnRequestFinishedCallBack(object obj)
        {
            LogHelper.Log(obj.ToString());
            // Matches the "error" string that HttpHelperItem passes on failure; any other response
            // text counts as success.
            if (obj.ToString() == "error")
            {
                if (UpLoadFailedEvent != null)
                {
                    UpLoadFailedEvent();
                }
            }
            else
            {
                // Recorded as uploaded only once the server took them, so a failed post is
                // retried with the next upload.
                SerializationRecord();
                if (UpLoadSuccessEvent != null)
                {
                    UpLoadSuccessEvent();
                }
            }
        }

        /// <summary>
        /// Returns early without clearing when the folder is missing, so lists from an earlier call
        /// stay as they were.
        /// </summary>
        void GetAllLogFileList()
        {
            if (!Directory.Exists(LogPath))
            {
                return;
            }
            _allLogFileList.Clear();
            _allLostFileNameList.Clear();
            DirectoryInfo folder = new DirectoryInfo(LogPath);
            string currentYear = DateTime.Now.ToString("yyyy");
            foreach (FileInfo file in folder.GetFiles("*.log"))
            {
                string fileName = file.Name;
                // Keeps only files whose name contains the current four-digit year; the length
                // check excludes a name that is just ".log".
                if (file.Length == 0 || file.Length >= MaxFileLength || fileName.Length <= 4 || !fileName.Contains(currentYear))
                {
                    continue;
                }
                // Strips the ".log" extension to get the date-like name.
                fileName = fileName.Substring(0, fileName.Length - 4);
                _allLostFileNameList.Add(fileName);
                _allLogFileList.Add(file.FullName);
                LogHelper.Log("文件名 " + file.FullName + " 大小 " + file.Length);
            }
        }

        /// <summary>
        /// 获取未压缩上传的文件
        /// </summary>
        void GetUnLoadedLogFileList()
        {
            _unUploadFileList.Clear();
            for (int i = 0; i < _allLogFileList.Count; i++)
            {
                if (_historyFileList.Contains(_allLogFileList[i]))
                {
                    continue;
                }
                _unUploadFileList.Add(_allLogFileList[i]);
            }
            // Today's yyyyMMdd.log is added whenever it exists, even if the history or the size
            // filters excluded it.
            string logname = LogPath + "\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            if (!_unUploadFileList.Contains(logname))
            {
                if (File.Exists(logname))
                {
                    _unUploadFileList.Add(logname);
                }
            }
            
        }

        void SerializationRecord()
        {
            // The new record is the old history plus this upload's list, so repeated entries such
            // as today's log pile up.
            PlayerPrefsX.DeleteKey(LOGKEY);
            List<string> temp = new List<string>();
            temp.AddRange(_historyFileList);
            temp.AddRange(_unUploadFileList);
            PlayerPrefsX.SetStringArray(LOGKEY, temp.ToArray());
        }

        void DeSerializationRecord()
        {
            _historyFileList.Clear();
            // A missing key gives an empty array, so the history starts empty.
            var array = PlayerPrefsX.GetStringArray(LOGKEY);
            _historyFileList.AddRange(array);
        }


        static string GetOSVersion()
        {
            string osVersion = Environment.OSVersion.VersionString;
            // Maps major.minor to a Windows name; for example, 6.1 gives "Windows7", and any
            // unlisted pair keeps the full VersionString.
            switch (Environment.OSVersion.Version.Major.ToString() + "." + Environment.OSVersion.Version.Minor.ToString())
            {
                case "5.0":
                    osVersion = "Windows2000";
                    break;
                case "5.1":
                    osVersion = "WindowsXP";
                    break;
                case "5.2":
                    osVersion = "Windows2003";
                    break;
                case "6.0":
                    osVersion = "Windows2008";
                    break;
                case "6.1":
                    osVersion = "Windows7";
                    break;
                case "6.2":
                    osVersion = "Windows8";
                    break;
                case "6.3":
                    osVersion = "Windows8.1";
                    break;
                case "10.0":
                    osVersion = "Windows10";
                    break;
                default:
                    break;
            }
            return osVersion;
        }

    }
}
