/*
 * A plain settings holder for automatic backup. GetDefaultConfig builds it with enabled backups, a
 * 1200-second interval and a creation-time timestamp, along with retention, file-count and
 * disk-space values. AutoBackup reads isSysEnable from it every frame and writes backupGUID into
 * it after a full backup round.
 */
using GalroRo;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using System;
using UnityEngine;
using UniRx;

namespace EltaTix
{
    public class AutoBackupConfig
    {
        //是否开启系统备份
        public bool isSysEnable;

        //备份时间间隔  单位s
        public int autoBackupTimeInterval;

        //自动删除备份文件天数
        public int autoDeleteFileTime;

        //单个文件备份次数
        public int currentDirectoryFileCount;

        //备份时间
        public string backupDateTime;

        //程序是否异常退出
        public bool abnormalExit;

        //是否更新当前状态
        public bool updateStatus;

        //备份的GUID
        public string backupGUID;

        //系统备份文件的最小空间
        public int hardDiskMinSpace;

        //首次安装exe文件备份
        public bool backupExe;

        //更新文件路径
        public string updateFilePath;

        /// <summary>
        /// Returns a new object on each call with fixed defaults. Interval 1200 seconds is 20
        /// minutes. Deletion is after 10 days, and up to 10 backups per file are kept.
        /// backupDateTime is the creation time, formatted as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static AutoBackupConfig GetDefaultConfig()
        {
            AutoBackupConfig autoBackupConfig = new AutoBackupConfig();
            autoBackupConfig.isSysEnable = true;
            autoBackupConfig.autoBackupTimeInterval = 1200;
            autoBackupConfig.autoDeleteFileTime = 10;
            autoBackupConfig.currentDirectoryFileCount = 10;
            autoBackupConfig.backupDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            autoBackupConfig.abnormalExit = false;
            autoBackupConfig.updateStatus = false;
            autoBackupConfig.updateFilePath = string.Empty;
            autoBackupConfig.backupGUID = string.Empty;
            autoBackupConfig.backupExe = true;
            autoBackupConfig.hardDiskMinSpace = 200;
            return autoBackupConfig;
        }
    }
}
