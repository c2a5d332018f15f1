/*
 * Runs file and directory copy jobs on background threads and hands each outcome back to whichever
 * thread polls Update. StartCopyResources records a CopyFileParam and a completion callback under
 * the task ID, then starts one background thread. A single-item list goes to TCopySingleResource,
 * which copies a large file in chunks and reports byte-level progress; longer lists go to
 * TCopyResources, which reports progress per item. Workers write status, progress and error text
 * into the shared CopyFileParam, which GetCopyProgress and StopCopyTask also read or change.
 * Update must be called repeatedly; it fires each finished task's callback once and then drops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace GarreLor
{

    class CopyFileClient
    {
        /// <summary>
        /// Guards AllCopyTaskDic only while the dictionary is accessed, so workers write the
        /// CopyFileParam fields themselves outside this lock.
        /// </summary>
        readonly object _TaskLocker =new object();
        /// <summary>
        /// Guards CallBackDic separately, so callback lookups do not wait on worker progress saves.
        /// </summary>
        readonly object _CallBackLocker = new object();

        /// <summary>
        /// Callbacks still waiting to fire; an entry is removed right after it is invoked, so each
        /// task reports at most once.
        /// </summary>
        Dictionary<string, CopyCallBack> CallBackDic;
        /// <summary>
        /// Every started task by ID; entries are never removed here, so finished tasks stay
        /// readable through GetCopyProgress.
        /// </summary>
        Dictionary<string, CopyFileParam> AllCopyTaskDic;
        /// <summary>
        /// Scratch buffer that ExcuteCallback reuses to snapshot task IDs; it is cleared at the end
        /// of each pass.
        /// </summary>
        List<string> TaskIDs;

        public CopyFileClient()
        {
            CallBackDic = new Dictionary<string, CopyCallBack>();
            AllCopyTaskDic = new Dictionary<string, CopyFileParam>();
            TaskIDs = new List<string>();
        }

        /// <summary>
        /// Polling entry point; callbacks run on the thread that calls this, not on the copy
        /// threads.
        /// </summary>
        public void Update()
        {
            ExcuteCallback();
        }

        /// <summary>
        /// 复制资源
        /// </summary>
        /// <param name="taskID">任务id，唯一</param>
        /// <param name="listFiles">要复制的资源</param>
        /// <param name="callBack">任务完成回调</param>
        /// <param name="bCover">是否要覆盖</param>
        public void StartCopyResources( string taskID, List<CopyFileResult>listFiles, CopyCallBack callBack, bool bCover = true)
        {
            // Status starts as Waiting, so Update ignores the task until the worker moves it
            // through Copying to a final state.
            CopyFileParam param =new CopyFileParam();
            param._taskID = taskID;
            param._listResult =listFiles;
            param._bCover = bCover;
            param._status = CopyStatus.Waiting;

            lock (_TaskLocker)
            {
                // Dictionary.Add throws ArgumentException if the ID is already present, and
                // finished tasks are never removed, so a task ID cannot be reused on the same
                // client.
                AllCopyTaskDic.Add(taskID,param);
            }

            lock (_CallBackLocker)
            {
                CallBackDic.Add(taskID,callBack);
            }

            // The count picks the worker: exactly one item gets chunked byte progress, and any
            // other count goes to TCopyResources.
            if (listFiles.Count ==1)
            {
                // Background threads do not keep the process alive, so a pending copy is cut off
                // if the application exits.
                Thread thread = new Thread(new ParameterizedThreadStart(TCopySingleResource))
                {
                    IsBackground = true,
                    Name = "CopySingleFile_"+taskID
                };
                thread.Start(param);
            }
            else
            {
                Thread thread = new Thread(new ParameterizedThreadStart(TCopyResources))
                {
                    IsBackground = true,
                    Name = "CopyFiles_"+taskID
                };
                thread.Start(param);
            }
        }

        /// <summary>
        /// 获取复制任务进度
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public float GetCopyProgress(string taskID)
        {
            // Returns the stored fraction from 0 to 1, or 0 for an unknown ID, so an unknown task
            // looks the same as one that has not started.
            CopyFileParam param = GetCopyFileParam(taskID);
            if (param != null)
            {
                return param._progress;
            }
            return 0;
        }

        /// <summary>
        /// 终止所有复制任务
        /// </summary>
        public void StopCopyTask()
        {
            // The keys are copied first because SaveCopyTaskToDic assigns into AllCopyTaskDic, and
            // changing a Dictionary while enumerating its keys throws. This local list hides the
            // TaskIDs field.
            List<string> TaskIDs = new List<string>(AllCopyTaskDic.Keys);
            CopyFileParam param;
            for (int i = 0; i < TaskIDs.Count; i++)
            {
                param = GetCopyFileParam(TaskIDs[i]);
                // Finished tasks keep their Success or Failded status. Only Waiting or Copying
                // tasks become Stop, which workers poll and which Update then reports through the
                // callback.
                if (param._status != CopyStatus.Failded && param._status != CopyStatus.Success)
                {
                    param._status = CopyStatus.Stop;
                    param._errMsg = "任务终止";
                    SaveCopyTaskToDic(TaskIDs[i],param);
                }
            }
        }

        /// <summary>
        /// 线程复制文件
        /// </summary>
        /// <param name="obj"></param>
        private void TCopyResources(object obj)
        {
            CopyFileParam param = obj as CopyFileParam;
            if (param ==null)
            {
                return;
            }

            // Marks the task as running, so Update keeps skipping it until a final status is set.
            param._status = CopyStatus.Copying;
            int nCopyFiles = 0;
            foreach (CopyFileResult _item in param._listResult)
            {
                // Stop is checked only between items, so an item already being copied finishes
                // before the thread exits.
                if (param._status == CopyStatus.Stop)
                {
                    MyDebug.Log("id: "+param._taskID +"  err: "+param._errMsg, LogType.ERROR);
                    return;
                }
                nCopyFiles++;
                if (!string.IsNullOrEmpty( ResFactory.Instance.GetFilePathByResourceId(_item._GUID, "", "", "")))
                {
                    param._errMsg = "";
                    param._errMsg = CopyRes(_item._SourceRes.FilePath, _item._DestResPath, param._bCover);
                }
                else
                {
                    param._errMsg = CopyRes(_item._SourceRes.FilePath, _item._DestResPath, param._bCover);
                }

                // Progress is items done over items total: after the 2nd of 4 items, 2 / 4 gives
                // 0.5.
                param._progress = CountCopyProgress(nCopyFiles, param._listResult.Count);
                SaveCopyTaskToDic(param._taskID,param);

                // The first failing item ends the task; later items are not attempted.
                if (string.IsNullOrEmpty( param._errMsg) == false)
                {
                    param._status = CopyStatus.Failded;
                    SaveCopyTaskToDic(param._taskID, param);
                    return;
                }
                else if (nCopyFiles == param._listResult.Count)
                {
                    param._status = CopyStatus.Success;
                    SaveCopyTaskToDic(param._taskID, param);
                }
            }
            Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// 线程复制单个资源   该方法可以复制进度，但是资源更大容易占用cpu
        /// </summary>
        /// <param name="obj"></param>
        private void TCopySingleResource(object obj)
        {
            CopyFileParam param = obj as CopyFileParam;
            if (param == null)
            {
                return;
            }

            param._status = CopyStatus.Copying;
            // Guards an empty list by reporting failure instead of indexing past its end.
            if (param._listResult.Count < 1)
            {
                param._errMsg = "单个资源复制错误";
                MyDebug.Log(param._errMsg,LogType.ERROR);
                param._status = CopyStatus.Failded;
                SaveCopyTaskToDic(param._taskID,param);
                return;
            }

            string srcFile = param._listResult[0]._SourceRes.FilePath;
            string destFile = param._listResult[0]._DestResPath;
            // Files longer than this are copied in chunks of this size, with progress updates
            // between chunks; shorter ones are copied in one read.
            const int ReadSize = 1024*1024*100;//100MB
            if (File.Exists(srcFile))
            {
                FileStream file;
                FileStream file1;
                try
                {
                    // 打开一个文件流
                    file = new FileStream(srcFile, FileMode.Open, FileAccess.Read);
                }
                catch (IOException _e)
                {
                    param._errMsg = string.Format("[{0}] 文件操作异常[{1}]", srcFile, _e.Message);
                    MyDebug.Log(param._errMsg,LogType.WARRNING);
                    param._status = CopyStatus.Failded;
                    SaveCopyTaskToDic(param._taskID,param);
                    return;
                }

                // Creating and closing the destination first truncates any existing file, whatever
                // bCover is, so the Append stream below starts writing at offset zero.
                try
                {
                    //destfile存在，就是覆盖
                    //不存在，则新建创建一空白文件file;,方便下面代码可以代码复用直接打开
                    FileStream file2 = new FileStream(destFile, FileMode.Create);
                    file2.Close();
                    file2.Dispose();
                }
                catch (IOException _e)
                {
                    param._errMsg = string.Format("[{0}] 文件操作异常[{1}]", destFile, _e.Message);
                    MyDebug.Log(param._errMsg, LogType.WARRNING);
                    param._status = CopyStatus.Failded;
                    SaveCopyTaskToDic(param._taskID, param);
                    return;
                }

                file1 = null;
                try
                {
                    file1 = new FileStream(destFile, FileMode.Append, FileAccess.Write);
                    if (ReadSize < file.Length)
                    {
                        int size;
                        byte[] bt = new byte[ReadSize];
                        // The loop runs while at least one full chunk remains. For a 250 MB file,
                        // n = 0 and n = 100 MB pass the check against 150 MB, but n = 200 MB does
                        // not, which leaves 50 MB for the final read.
                        long n = 0;
                        //循环读取文件(循环条件:游标离当前流的尾部至少还有ReadSize的距离)
                        while (n <= file.Length - ReadSize)
                        {
                            //强制执行终止任务
                            if (param._status == CopyStatus.Stop)
                            {
                                // Stop is checked before each chunk; on stop the partly written
                                // destination is left in place.
                                MyDebug.Log("id: "+param._taskID+"  err: "+param._errMsg, LogType.ERROR);
                                file.Close();
                                file1.Close();
                                return;
                            }

                            // 返回需要读取的文件的长度
                            size = file.Read(bt, 0, ReadSize);
                            file.Flush();
                            //写 文件
                            file1.Write(bt, 0, ReadSize);
                            file1.Flush();
                            // Aligns the destination write position with the source read position
                            // before the next chunk.
                            file1.Position = file.Position;
                            n = n + size;
                            // Progress comes from the whole percentage of bytes read: with n = 100
                            // MB of 250 MB, 100 * 100 / 250 gives 40, stored as 0.4.
                            param._progress = CountCopyProgress((int)(n * 100 / file.Length), 100);
                            SaveCopyTaskToDic(param._taskID, param);
                        }
                        //最后一次读取,n~file.Length之间的数据
                        int i = (int)(file.Length - n);
                        // Reads the remainder, which the loop condition keeps smaller than one
                        // chunk, so the int cast fits.
                        size = file.Read(bt, 0, i);
                        file.Flush();
                        file1.Write(bt, 0, i);
                        file1.Flush();
                    }
                    else
                    {
                        // Files up to 100 MB are read into one buffer the size of the file.
                        byte[] bt = new byte[file.Length];
                        file.Read(bt, 0, (int)file.Length);
                        file.Flush();
                        file1.Write(bt, 0, (int)file.Length);
                        file1.Flush();
                    }
                    file.Close();
                    file1.Close();
                }
                catch (Exception _e)
                {
                    // Closes both streams on any exception; file1 is still null if opening it
                    // failed.
                    file.Close();
                    if (file1 != null)
                    {
                        file1.Close();
                    }
                    param._errMsg = string.Format("[{0}] 文件操作异常[{1}]", destFile, _e.Message);
                    MyDebug.Log(param._errMsg, LogType.WARRNING);
                    param._status = CopyStatus.Failded;
                    SaveCopyTaskToDic(param._taskID, param);
                    return;
                }
                // Set to 1 on success because the chunked loop reports only up to its last full
                // chunk.
                param._progress = 1;
                param._status = CopyStatus.Success;
                SaveCopyTaskToDic(param._taskID, param);
            }
            else if (Directory.Exists(srcFile))
            {
                // Counts all files in the tree first, so per-file progress has a total; empty
                // directories add nothing.
                int nTotalFiles = GetFilesCount(srcFile);
                param._errMsg = CopyDirectoryWithFilesCount(param,nTotalFiles,0,srcFile, destFile, param._bCover);
                if (!string.IsNullOrEmpty(param._errMsg))
                {
                    param._status = CopyStatus.Failded;
                    SaveCopyTaskToDic(param._taskID, param);
                    return;
                }
                else
                {
                    param._status = CopyStatus.Success;
                    SaveCopyTaskToDic(param._taskID, param);
                }
            }
            else
            {
                // Neither a file nor a directory exists at the source path.
                param._errMsg = string.Format("[{0}] 资源不存在", srcFile);
                MyDebug.Log(param._errMsg, LogType.WARRNING);
                param._status = CopyStatus.Failded;
                SaveCopyTaskToDic(param._taskID, param);
            }
        }

        /// <summary>
        /// 计算复制进度
        /// </summary>
        /// <param name="existFiles"></param>
        /// <param name="totalFiles"></param>
        /// <returns></returns>
        private float CountCopyProgress(int existFiles , int totalFiles)
        {
            // Returns existFiles / totalFiles capped at 1 and rounded to two places: 1 of 3 gives
            // 0.33, 5 of 4 gives 1, and a total below 1 gives 0.
            float _e = existFiles;
            float t = totalFiles;
            if (t <1)
            {
                return 0;
            }
            return (float)Math.Round( Math.Min(_e / t,1) ,2);
        }

        /// <summary>
        /// 复制文件夹或者文件
        /// </summary>
        /// <param name="srcFile">资源存放路径</param>
        /// <param name="destFile">目标文件要存放的位置</param>
        /// <param name="bCover">覆盖同名文件</param>
        /// <returns></returns>
        private string CopyRes(string srcFile, string destFile, bool bCover = true)
        {
            // Returns an empty string on success and an error message otherwise; callers treat any
            // non-empty result as failure.
            string err = "";
            if (File.Exists(srcFile))
            {
                err = CopyFile(srcFile, destFile, bCover);
            }
            else if (Directory.Exists(srcFile))
            {
                err = CopyDirectory(srcFile, destFile, bCover);
            }
            else
            {
                err = srcFile + "  错误的资源";
                MyDebug.Log(err, LogType.WARRNING);
            }
            return err;
        }

        private string CopyFile(string srcFile, string destFile, bool bCover = true)
        {
            if (!File.Exists(srcFile))
            {
                return srcFile + "文件不存在";
            }

            try
            {
                // With bCover false, an existing destination makes File.Copy throw, which is
                // caught and returned as the error text.
                File.Copy(srcFile, destFile, bCover);
            }
            catch (Exception e)
            {
                MyDebug.Log(e.Message, LogType.WARRNING);
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Mirrors srcPath into destPath recursively, creating folders as needed and joining paths
        /// with "/". It returns an empty string on success or the first error, and any exception
        /// becomes a message holding its full text.
        /// </summary>
        private string CopyDirectory(string srcPath, string destPath, bool bCover = true)
        {
            string err = "";
            string splitChar = "/";
            try
            {
                if (Directory.Exists(destPath) == false)
                {
                    Directory.CreateDirectory(destPath);
                }

                FileSystemInfo[] fileinfo = new DirectoryInfo(srcPath).GetFileSystemInfos();
       
                foreach (FileSystemInfo _item in fileinfo)
                {
                    if (_item is DirectoryInfo)     //判断是否文件夹
                    {
                        if (Directory.Exists(destPath + splitChar + _item.Name) == false)
                        {
                            Directory.CreateDirectory(destPath + splitChar + _item.Name);
                        }
                        // Subfolders are copied with the bCover passed in.
                        err = CopyDirectory(_item.FullName, destPath + splitChar + _item.Name, bCover);      //递归调用复制子文件夹
                        // Stops at the first failing subfolder, so later entries are skipped.
                        if (!string.IsNullOrEmpty(err))
                        {
                            return err;
                        }
                    }
                    else
                    {
                        File.Copy(_item.FullName, destPath + splitChar + _item.Name, bCover);      //不是文件夹即复制文件，true表示可以覆盖同名文件
                    }
                }
            }
            catch (Exception _e)
            {
                err = string.Format("复制文件夹错误 err: = {0}", _e.ToString());
                MyDebug.Log(err, LogType.WARRNING);
                return err;
            }
            return err;
        }

        /// <summary>
        /// Same walk as CopyDirectory, except that after each copied file it updates param progress
        /// from nFiles over nTotalFiles and saves it.
        /// </summary>
        private string CopyDirectoryWithFilesCount(CopyFileParam param, int nTotalFiles,int nFiles, string srcPath, string destPath, bool bCover = true)
        {
            string err = "";
            string splitChar = "/";
            try
            {
                if (Directory.Exists(destPath) == false)
                {
                    Directory.CreateDirectory(destPath);
                }

                FileSystemInfo[] fileinfo = new DirectoryInfo(srcPath).GetFileSystemInfos();

                foreach (FileSystemInfo _item in fileinfo)
                {
                    if (_item is DirectoryInfo)     //判断是否文件夹
                    {
                        if (Directory.Exists(destPath + splitChar + _item.Name) == false)
                        {
                            Directory.CreateDirectory(destPath + splitChar + _item.Name);
                        }
                        err = CopyDirectoryWithFilesCount(param, nTotalFiles, nFiles, _item.FullName, destPath + splitChar + _item.Name, bCover);      //递归调用复制子文件夹
                        if (!string.IsNullOrEmpty(err))
                        {
                            return err;
                        }
                    }
                    else
                    {
                        File.Copy(_item.FullName, destPath + splitChar + _item.Name, bCover);      //不是文件夹即复制文件，true表示可以覆盖同名文件
                        nFiles++;
                        param._progress = CountCopyProgress(nFiles, nTotalFiles);
                        SaveCopyTaskToDic(param._taskID, param);
                    }
                }
            }
            catch (Exception _e)
            {
                err = string.Format("复制文件夹错误 err: = {0}", _e.ToString());
                MyDebug.Log(err, LogType.WARRNING);
                return err;
            }
            return err;
        }

        /// <summary>
        /// Counts files recursively through all subdirectories; directories themselves are not
        /// counted.
        /// </summary>
        private int GetFilesCount(string dirPath)
        {
            DirectoryInfo d = new DirectoryInfo(dirPath);
            int nFiles = 0;
            nFiles+= d.GetFiles().Length;
            foreach (DirectoryInfo d1 in d.GetDirectories())
            {
                nFiles+= GetFilesCount(d1.ToString());
            }
            return nFiles;
        }

        /// <summary>
        /// 线程安全地保存进度
        /// </summary>
        /// <param name="param"></param>
        private void SaveCopyTaskToDic(string taskID, CopyFileParam param)
        {
            lock (_TaskLocker)
            {
                // Stores the same object reference the worker already holds, so this mainly
                // publishes the entry under the lock.
                AllCopyTaskDic[taskID] = param;
            }
        }

        /// <summary>
        /// 线程安全地获取任务进度
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        private CopyFileParam GetCopyFileParam(string taskID)
        {
            lock (_TaskLocker)
            {
                // Returns null for an unknown ID instead of throwing.
                if (AllCopyTaskDic.ContainsKey(taskID))
                {
                    return AllCopyTaskDic[taskID];
                }
            }
            return null;
        }

        /// <summary>
        /// 线程安全地获取回调
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        private CopyCallBack GetCopyCallBack(string taskID)
        {
            lock (_CallBackLocker)
            {
                if (CallBackDic.ContainsKey(taskID))
                {
                    return CallBackDic[taskID];
                }
            }
            return null;
        }

        /// <summary>
        /// 线程安全地移除回调
        /// </summary>
        /// <param name="taskID"></param>
        private void RemoveCallBack(string taskID)
        {
            lock (_CallBackLocker)
            {
                if (CallBackDic.ContainsKey(taskID))
                {
                    CallBackDic.Remove(taskID);
                }
            }
        }

        // 复制任务结束后会有一个回调
        private void ExcuteCallback()
        {
            // Reads Count without the lock, only to skip work when no task was ever started.
            if (AllCopyTaskDic.Count == 0)
            {
                return;
            }
            // Snapshots the keys under the lock, then releases it, so callbacks run without
            // blocking workers that save progress.
            lock (_TaskLocker)
            {
                foreach (var item in AllCopyTaskDic)
                {
                    TaskIDs.Add(item.Key);
                }
            }

            for (int i = 0; i < TaskIDs.Count; i++)
            {
                CopyFileParam param = GetCopyFileParam(TaskIDs[i]);
                // Stop, Failded and Success all count as finished and fire the callback.
                if (param != null && param._status != CopyStatus.Waiting && param._status != CopyStatus.Copying)
                {
                    CopyCallBack callBack = GetCopyCallBack(param._taskID);
                    // A null result means no callback is registered, either because it fired on an
                    // earlier Update or because none was given.
                    if (callBack != null)
                    {
                        if (string.IsNullOrEmpty(param._errMsg) == false)
                        {
                            MyDebug.Log("完成复制，err= " + param._errMsg , LogType.WARRNING);
                        }
                        // The callback receives the shared CopyFileParam with its final status,
                        // progress and error text.
                        callBack(param);
                        RemoveCallBack(param._taskID);
                    }
                   
                }
            }
            // Clearing is required because the field is reused; without it, IDs would pile up
            // across calls.
            TaskIDs.Clear();
        }
    }
}
