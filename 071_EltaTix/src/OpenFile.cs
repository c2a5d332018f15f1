/*
 * Controls opening of .ppt, .pptx and .3dpx files. Open checks the path, refuses files already
 * open, keeps open plus opening files below three, reserves the path in FileOpeningCache under a
 * lock, runs the caller's hook and passes the file to DoOpen. DoOpen sends PowerPoint files to
 * LOParseManager for conversion and records the resulting FileInstance in PPTFileRecord; .3dpx
 * files go straight to FileManager. Whenever Open returns false it raises OpenFileIgnoreFeedback
 * with the existing file or the count. PPTFileRecord is a lazily created singleton mapping
 * instances back to their source paths, so a second open of the same path is recognised.
 */
using PriviZo.NetMonitor;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 打开文件管理器。
    /// <para></para>
    /// 负责打开文件，若是PPT文件则调用LO打开转码成3dpx后再打开。
    /// </summary>
    internal class OpenFile
    {
        /// <summary>
        /// Raised with a null sender whenever Open returns false. ExistFile is set only when the
        /// file was already open, and OpendFileCount only when the limit check ran.
        /// </summary>
        public static event EventHandler<OpenFileFeedbackEventArgs> OpenFileIgnoreFeedback;
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="beforeOpenCallBack">打开之前的回调</param>
        /// <param name="args">用于ppt打开时使用，args[0]传入ppt的进度条的索引</param>
        /// <returns>true 表示文件合法可以打开，如果PPT打开依然需要LO处理。false 表示未打开。</returns>
        public static bool Open(string filePath, Action beforeOpenCallBack = null, params object[] args)
        {
            bool successed = false;
            OpenFileFeedbackEventArgs feedbackArgs = new OpenFileFeedbackEventArgs();
            // A missing or empty path skips everything and goes straight to the refusal event.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                string extend = Path.GetExtension(filePath);
                bool isPPT = false;
                bool isValid = false;

                // The extension test ignores case, so .PPTX and .3DPX are accepted.
                if (".ppt".Equals(extend, StringComparison.OrdinalIgnoreCase) || ".pptx".Equals(extend, StringComparison.OrdinalIgnoreCase))
                {
                    isPPT = true;
                    isValid = true;
                }
                else if (extend.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
                {
                    isValid = true;
                }
                if (isValid)
                {
                    //文件已经存在，不再打开。
                    PriviZo.PPTFile.FileInstance file = FileManager.Instance.GetFile(filePath);
                    if (file == null)
                    {
                        file = PPTFileRecord.Instance.GetFile(filePath);
                    }
                    if (file != null)
                    {
                        feedbackArgs.ExistFile = file;
                    }
                    else
                    {
                        //重置进度条文件数量
                        int opendFileCount = FileManager.Instance.FileCount + FileOpeningCache.Instance.GetOpeningFileCount();
                        if (FileManager.Instance.FileCount > 0)
                        {
                            for (int i = 0; i < FileManager.Instance.FileCount; i++)
                            {
                                PriviZo.PPTFile.FileInstance openedFile = FileManager.Instance.GetFile(i);
                                if (openedFile != null)
                                {
                                    string openedFilePath = string.Empty;
                                    if (!string.IsNullOrEmpty(openedFile.FilePath))
                                    {
                                        openedFilePath = openedFile.FilePath;
                                    }
                                    else
                                    {
                                        // An instance without a FilePath falls back to the path
                                        // recorded for its PowerPoint source.
                                        openedFilePath = PPTFileRecord.Instance.GetFilePath(openedFile);
                                    }
                                    if (!string.IsNullOrEmpty(openedFilePath))
                                    {
                                        if (FileOpeningCache.Instance.Contains(openedFilePath))
                                        {
                                            opendFileCount--;
                                        }
                                    }
                                }
                            }
                        }
                        feedbackArgs.OpendFileCount = opendFileCount;
                        //限制打开文件个数，最多3个
                        if (opendFileCount < 3)
                        {
                            // PowerPoint files also need LOParseManager enabled; otherwise the
                            // open is refused.
                            if (isPPT)
                            {
                                //判断文件是否支持
                                if (!SylaTec.LO.LOParseManager.Instance.IsEnable)
                                {
                                    isValid = false;
                                }
                            }
                            if (isValid)
                            {
                                // The lock makes the check and the add one step, so two concurrent
                                // Open calls cannot both reserve the same path.
                                lock (locker)
                                {
                                    if (FileOpeningCache.Instance.Contains(filePath))
                                    {
                                        isValid = false;
                                    }
                                    else
                                    {
                                        FileOpeningCache.Instance.Add(filePath);
                                    }
                                }
                            }
                            if (isValid)
                            {
                                // Success is decided here, before DoOpen runs; whatever DoOpen
                                // does later does not change the return value.
                                successed = true;
                                if (beforeOpenCallBack != null)
                                {
                                    beforeOpenCallBack();
                                }
                                DoOpen(filePath, args);
                            }
                            else
                            {
                                LogHelper.Log("Can't open file. Maybe LO without ready, or FileOpeningCache without contains this file.", LogHelper.LogType.Info);
                                LogHelper.LogError(UnityEngine.StackTraceUtility.ExtractStackTrace());
                            }
                        }
                        else
                        {
                            // At three or more files a toast is shown, and the refusal event below
                            // is raised as well.
                            DlgToast.ShowToast(MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Toast_CantOpenMoreFile"));
                        }
                    }
                }
            }
            if (!successed)
            {
                // The handler is copied to a local first so an unsubscribe between the null check
                // and the call cannot null it.
                EventHandler<OpenFileFeedbackEventArgs> handler = OpenFileIgnoreFeedback;
                if (handler != null)
                {
                    handler(null, feedbackArgs);
                }
            }
            return successed;
        }

        /// <summary>
        /// 停止文件打开(用于上传3dpp时强行移除)
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void StopOpen(string filePath)
        {
            // Releases the path reservation made by Open, letting the same path be opened again.
            if (!string.IsNullOrEmpty(filePath))
            {
                FileOpeningCache.Instance.Remove(filePath);
            }
        }

        /// <summary>
        /// 同步打开文件
        /// </summary>
        /// <param name="filePath">路径</param>
        public static void OpenSync(string filePath, Action beforeOpenCallBack = null, params object[] args)
        {
            // Runs Open from a coroutine task after one yield; the boolean result of Open is
            // discarded.
            ND3DPPTCommon.Task.CreateTask(DoOpenSync(filePath, beforeOpenCallBack, args), true);
        }

        /// <summary>
        /// 同步打开文件
        /// </summary>
        /// <param name="filePath">路径</param>
        private static System.Collections.IEnumerator DoOpenSync(string filePath, Action beforeOpenCallBack = null, params object[] args)
        {
            yield return null;
            Open(filePath, beforeOpenCallBack, args);
        }

        /// <summary>
        /// 打开
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="args">args[0]为ppt的进度条索引</param>
        private static void DoOpen(string filePath, params object[] args)
        {
            // On mobile the file existence check is skipped.
            if (!string.IsNullOrEmpty(filePath) && (File.Exists(filePath) || PlatformUtility.IsMobile))
            {
                string extend = Path.GetExtension(filePath);
                if (".ppt".Equals(extend, StringComparison.OrdinalIgnoreCase) || ".pptx".Equals(extend, StringComparison.OrdinalIgnoreCase))
                {
                    // A PowerPoint already in PPTFileRecord is not parsed again.
                    PriviZo.PPTFile.FileInstance file = PPTFileRecord.Instance.GetFile(filePath);
                    if (file == null)
                    {
                        int progressIndex = -1;

                        // progressIndex stays -1 with no argument; a non-numeric argument makes
                        // TryParse set it to 0.
                        if (args != null && args.Length > 0)
                        {
                            int.TryParse(args[0].ToString(), out progressIndex);
                        }

                        SylaTec.LO.LOParseManager.Instance.StartParse(filePath, false, progressIndex);
                        if (SylaTec.LO.LOParseManager.Instance.IsEnable)
                        {
                            // The last instance in FileManager is taken as the converted file and
                            // recorded under the source path.
                            file = FileManager.Instance.GetFile(FileManager.Instance.FileCount - 1);
                            if (file != null)
                            {
                                PPTFileRecord.Instance.Add(file, filePath);
                            }
                        }
                    }
                }
                else if (extend.Equals(".3dpx", StringComparison.OrdinalIgnoreCase))
                {
                    FileManager.Instance.Open(filePath);
                }
                else
                {
                    //PPT教师版, 不该有这种情况, 逻辑依旧保留
                    FileManager.Instance.Create(true);
                }
            }
        }

        /// <summary>
        /// Shared by all Open calls to guard the FileOpeningCache check and add.
        /// </summary>
        private static object locker = new object();
    }

    /// <summary>
    /// 打开文件回调
    /// </summary>
    internal class OpenFileFeedbackEventArgs : EventArgs
    {
        /// <summary>
        /// 当前已打开文件数量
        /// </summary>
        public int OpendFileCount
        {
            get
            {
                return opendFileCount;
            }

            set
            {
                opendFileCount = value;
            }
        }

        /// <summary>
        /// 文件已经打开，已经存在的文件实例
        /// </summary>
        public PriviZo.PPTFile.FileInstance ExistFile
        {
            get
            {
                return existFile;
            }

            set
            {
                existFile = value;
            }
        }

        private int opendFileCount = 0;
        private PriviZo.PPTFile.FileInstance existFile = null;
    }

    /// <summary>
    /// 已打开文件记录器
    /// </summary>
    public class PPTFileRecord
    {
        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static PPTFileRecord Instance
        {
            // Double-checked lazy creation: the lock is taken only while the instance is still
            // null.
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PPTFileRecord();
                        }
                    }
                }
                return instance;
            }
        }


        /// <summary>
        /// 私有构造函数
        /// </summary>
		private PPTFileRecord()
        {
        }

        /// <summary>
        /// 本地文件表
        /// </summary>
        private Dictionary<PriviZo.PPTFile.FileInstance, string> dicFiles = new Dictionary<PriviZo.PPTFile.FileInstance, string>();
        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="file">添加的文件</param>
        /// <param name="filePath">所添加文件的路径</param>
        public void Add(PriviZo.PPTFile.FileInstance file, string filePath)
        {
            if (file != null &&
                !string.IsNullOrEmpty(filePath))
            {
                // Every access to dicFiles locks on the dictionary itself, so reads and writes
                // from different threads do not overlap.
                lock (dicFiles)
                {
                    // Indexer assignment overwrites the path of an instance already recorded.
                    dicFiles[file] = filePath;
                }
            }
        }

        /// <summary>
        /// 从记录中移除某一文件
        /// </summary>
        /// <param name="file">所要删除的文件</param>
        public void Remove(PriviZo.PPTFile.FileInstance file)
        {
            if (file != null)
            {
                lock (dicFiles)
                {
                    if (dicFiles.ContainsKey(file))
                    {
                        dicFiles.Remove(file);
                    }
                }
            }
        }

        /// <summary>
        /// 是否包含该文件
        /// </summary>
        /// <param name="file">文件类型</param>
        /// <returns>true 表示包含； false 不包含</returns>
        public bool Contains(PriviZo.PPTFile.FileInstance file)
        {
            bool result = false;
            if (file != null)
            {
                lock (dicFiles)
                {
                    result = dicFiles.ContainsKey(file);
                }
            }

            return result;
        }

        /// <summary>
        /// 根据filepath获取文件record对象
        /// </summary>
        /// <param name="filePath">Ppt file path</param>
        /// <returns></returns>
        public PriviZo.PPTFile.FileInstance GetFile(string filePath)
        {
            PriviZo.PPTFile.FileInstance file = null;
            if (!string.IsNullOrEmpty(filePath))
            {
                lock (dicFiles)
                {
                    // Linear search by value; the first instance whose path compares equal is
                    // returned.
                    foreach (PriviZo.PPTFile.FileInstance item in dicFiles.Keys)
                    {
                        // CompareTo uses the current culture and is case-sensitive, so paths that
                        // differ only in case do not match.
                        if (dicFiles[item].CompareTo(filePath) == 0)
                        {
                            file = item;
                            break;
                        }
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// 根据文件对象获取filepath
        /// </summary>
        /// <param name="file">file record</param>
        /// <returns></returns>
        public string GetFilePath(PriviZo.PPTFile.FileInstance file)
        {
            // An unknown or null instance yields an empty string, never null.
            string filePath = string.Empty;
            if (file != null)
            {
                lock (dicFiles)
                {
                    if (dicFiles.ContainsKey(file))
                    {
                        filePath = dicFiles[file];
                    }
                }
            }
            return filePath;
        }

        /// <summary>
        /// 清空记录
        /// </summary>
        public void Clear()
        {
            lock (dicFiles)
            {
                dicFiles.Clear();
            }
        }

        private static PPTFileRecord instance = null;
        private static object locker = new object();
    }
}
