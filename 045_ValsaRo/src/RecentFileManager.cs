/*
 * Manages two recent-file lists stored as JSON under persistentDataPath, a fixed list and a normal
 * list, and also deletes files and creates desktop shortcuts on Android. Every read goes through
 * GetFixedFile or GetNormalFileList. These load the record, sort it newest first by lastTime and
 * drop entries whose files no longer exist. Every change loads, edits and saves the whole record,
 * so entries for missing files also vanish from disk on the next save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SylaTec;
using UnityEngine;

namespace ValsaRo
{
    /// <summary>
    /// 最近编辑的文件操作
    /// </summary>
    class RecentFileManager
    {
        private static RecentFileManager _inst;
        private static readonly object _locker = new object();
        public static RecentFileManager Instance
        {
            get
            {
                if (_inst == null)
                {
                    lock (_locker)
                    {
                        if (_inst == null)
                        {
                            _inst = new RecentFileManager();
                        }
                    }
                }
                return _inst;
            }
        }

        #region 文件操作

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="file"></param>
        public void DeleteFile(RecentFileItemData file, Action<bool> resultAction)
        {
            // On Android the platform call decides the result. Elsewhere the file is deleted
            // directly, and a file that does not exist still counts as success. In both branches
            // the callback runs before this method returns.
            if (PlatformUtility.IsAndroid)
            {
                bool res = AndroidSender.DeleteFile(file.filePath);
                resultAction?.Invoke(res);
            }
            else
            {
                bool isError = false;
                try
                {
                    if (File.Exists(file.filePath))
                    {
                        File.Delete(file.filePath);
                    }
                }
                catch (Exception e)
                {
                    isError = true;
                    LogHelper.LogError(e, "");
                }
                resultAction?.Invoke(!isError);
            }
        }

        /// <summary>
        /// 将文件添加到桌面上
        /// </summary>
        /// <param name="file"></param>
        public void AddFileToDesk(RecentFileItemData file)
        {
            // Only Android creates a shortcut; on other platforms this call does nothing.
            if (PlatformUtility.IsAndroid)
            {
                AndroidSender.CreateShortcut(file.filePath);
            }
        }

        /// <summary>
        /// 根据fileId判断文件是否已经添加到桌面上
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool ExistOnDesk(string fileId)
        {
            return false;
        }

        #endregion

        #region 固定的文件列表

        private readonly string fixedFilePath = Path.Combine(Application.persistentDataPath, "Record/RecentFile_Fixed.json");
        /// <summary>
        /// 获取固定的文件列表
        /// </summary>
        /// <returns></returns>
        public RecentFileRecord GetFixedFile()
        {
            var data = JsonHelper.LoadConfig<RecentFileRecord>(fixedFilePath);
            if (data == null)
            {
                data = new RecentFileRecord();
            }
            data.isFixed = true;
            // Sorts descending by lastTime: b is compared with a, so the newest entry comes first.
            data.itemList.Sort((a, b) => { return b.lastTime.CompareTo(a.lastTime); });
            for (int i = 0; i < data.itemList.Count; i++)
            {
                // Dropped entries are removed only from the returned record; the file on disk
                // keeps them until a save writes this record back. The i-- re-checks the entry
                // that shifted into slot i.
                if (!File.Exists(data.itemList[i].filePath))
                {
                    LogHelper.Log("Not find record file: " + data.itemList[i].filePath, LogHelper.LogType.Error);
                    data.itemList.RemoveAt(i);
                    i--;
                }
            }
            return data;
        }

        /// <summary>
        /// 保存固定的文件
        /// </summary>
        /// <param name="data"></param>
        private void SaveFixedFile(RecentFileRecord data)
        {
            JsonHelper.SaveConfig(data, fixedFilePath);
        }

        /// <summary>
        /// 添加固定的文件
        /// </summary>
        /// <param name="data"></param>
        public void AddFixedFile(RecentFileItemData data)
        {
            var record = GetFixedFile();
            // Every entry with the same path is removed, so the path is not listed twice. The
            // passed lastTime is kept as given, so the front position only lasts until the next
            // read sorts by lastTime again.
            var existFiles = record.itemList.Where(x => x.filePath == data.filePath).ToArray();
            if (existFiles != null && existFiles.Length > 0)
            {
                //list中已经有该文件了，先删除
                for (int i = 0; i < existFiles.Length; i++)
                {
                    record.itemList.Remove(existFiles[i]);
                }
            }
            record.InsertFile(0, data);
            SaveFixedFile(record);
        }

        /// <summary>
        /// 移除指定固定列表的文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool RemoveFixedFile(RecentFileItemData file)
        {
            var record = GetFixedFile();
            // The record is saved only when RemoveFile reports a change.
            var res = record.RemoveFile(file);
            if (res)
            {
                SaveFixedFile(record);
            }
            return res;
        }

        /// <summary>
        /// 根据fileId判断固定列表中是否存在该文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public bool ExistFixedFile(string fileId)
        {
            // Loads, sorts and filters the whole file on every call.
            var record = GetFixedFile();
            return record.ExistFile(fileId);
        }

        #endregion

        #region 非固定的文件列表

        private readonly string normalFilePath = Path.Combine(Application.persistentDataPath, "Record/RecentFile_Normal.json");

        /// <summary>
        /// 获取非固定的文件列表
        /// </summary>
        /// <returns></returns>
        public RecentFileRecord GetNormalFileList()
        {
            // Follows the same loading steps as GetFixedFile, but with isFixed set to false.
            var data = JsonHelper.LoadConfig<RecentFileRecord>(normalFilePath);
            if (data == null)
            {
                data = new RecentFileRecord();
            }
            data.isFixed = false;
            data.itemList.Sort((a, b) => { return b.lastTime.CompareTo(a.lastTime); });
            for (int i = 0; i < data.itemList.Count; i++)
            {
                if (!File.Exists(data.itemList[i].filePath))
                {
                    LogHelper.Log("Not find record file: " + data.itemList[i].filePath, LogHelper.LogType.Error);
                    data.itemList.RemoveAt(i);
                    i--;
                }
            }
            return data;
        }

        /// <summary>
        /// 保存非固定的文件列表
        /// </summary>
        /// <param name="data"></param>
        private void SaveNormalFileList(RecentFileRecord data)
        {
            JsonHelper.SaveConfig(data, normalFilePath);
        }

        /// <summary>
        /// 添加非固定文件
        /// </summary>
        /// <param name="filePath"></param>
        public void AddNormalFile(string filePath)
        {
            try
            {
                var record = GetNormalFileList();
                // lastTime is stamped with DateTime.Now.Ticks, so this file sorts first on the
                // next read.
                var data = new RecentFileItemData()
                {
                    filePath = filePath,
                    lastTime = DateTime.Now.Ticks
                };
                // The first entry with this path is replaced. Opening the same file again
                // therefore moves it to the front instead of adding another row.
                var index = record.itemList.FindIndex(x => x.filePath == filePath);
                if (index < 0)
                {
                    record.InsertFile(0, data);
                }
                else
                {
                    record.itemList.RemoveAt(index);
                    record.InsertFile(0, data);
                }
                SaveNormalFileList(record);
            }
            catch (Exception e)
            {
                // Failures while loading or saving are logged and not rethrown.
                LogHelper.LogError(e, "");
            }
        }

        /// <summary>
        /// 移除非固定文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool RemoveNormalFile(RecentFileItemData file)
        {
            var record = GetNormalFileList();
            // The record is saved only when something was removed.
            var res = record.RemoveFile(file);
            if (res)
            {
                SaveNormalFileList(record);
            }
            return res;
        }

        #endregion
    }
}
