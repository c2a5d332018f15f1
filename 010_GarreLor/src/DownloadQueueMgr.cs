/*
 * Holds every download task in a dictionary keyed by task ID, and is where task state, byte
 * counts, progress values and listener delegates are read or changed. Tasks are registered through
 * AddDownLoadTask, either directly or through AddDownLoadObject and AddBatchDownLoad. Later calls
 * find a task by ID and update its ResTasks, GetProgress data or Status. The dictionary is guarded
 * by locker, and the byte and progress arithmetic by dataLocker. Status checks in the stop, pause,
 * continue and listener methods decide which state changes are allowed and which listeners get an
 * immediate replay.
 */
using System;
using System.Collections.Generic;
using HTTPClient.Module;
using UnityEngine;

namespace GarreLor
{
    /// <summary>
    /// 下载队列 任务管理
    /// </summary>
    class DownloadQueueMgr
    {
        //任务 容器
        private Dictionary<string,TaskItem> mTaskItem;
        #region 单利模式
        private static DownloadQueueMgr instance;
        public static DownloadQueueMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DownloadQueueMgr();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// locker guards mTaskItem. dataLocker only guards the progress updates in the batch
        /// methods, which look up the task before taking dataLocker, so the two locks are never
        /// nested.
        /// </summary>
        private object locker = new object();
        private object dataLocker = new object();

        public DownloadQueueMgr()
        {
            mTaskItem = new Dictionary<string, TaskItem>();
        }
        #region Base
        /// <summary>
        /// 队列中添加一个下载任务
        /// </summary>
        /// <param name="guID"></param>
        /// <param name="downLoadTaskItem"></param>
        public void AddDownLoadTask(string taskID, TaskItem downLoadTaskItem)
        {
            lock (locker)
            {
                // The first task registered under an ID is kept. A later add with the same ID is
                // dropped silently, and the caller gets no signal.
                if (!mTaskItem.ContainsKey(taskID))
                {
                    mTaskItem.Add(taskID, downLoadTaskItem);
                }
            }
        }

        
        /// <summary>
        /// 向任务中添加资源描述符
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="resType"></param>
        /// <param name="model"></param>
        public void AddDownLoadObject(string taskID,string id,ResType resType,object model,Action<DownloadProgress> progressAction, InterFaceType progressType)
        {
            // Builds a task that holds exactly one resource. The model argument is cast according
            // to resType, so a model of the wrong type throws InvalidCastException. For a type
            // other than LOGO, FILE or URL, only resType is set. Because AddDownLoadTask ignores
            // duplicate IDs, calling this twice with the same taskID does not add a second
            // resource.
            List<ResDownloadTask> resTasks = new List<ResDownloadTask>();
            ResDownloadTask resTask = new ResDownloadTask(id);
            resTask.ResParamenterGet.resType = resType;
            if (resType.CompareTo(ResType.LOGO) == 0)
            {
                resTask.ResParamenterGet.logoModel = (LogoModel)model;
            }
            if (resType.CompareTo(ResType.FILE) == 0)
            {
                resTask.ResParamenterGet.fileModel = (DownloadModel)model;
            }
            if (resType.CompareTo(ResType.URL) == 0)
            {
                resTask.ResParamenterGet.Url = (string)model;
            }
            resTasks.Add(resTask);
            TaskItem donwLoad = new TaskItem(taskID);
            donwLoad.ResTasks = resTasks;
            donwLoad.GetProgress.InterfaceTypeGet = progressType;
            // A null progressAction leaves SingledownLoadProgress untouched.
            if (progressAction != null)
            {
                donwLoad.GetProgress.SingledownLoadProgress = progressAction;
            }
            //把donwLoad加到队列中
            Instance.AddDownLoadTask(taskID, donwLoad);
        }

        /// <summary>
        ///  加入CS下载请求句柄  找不到目标则 加入失败
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="id"></param>
        /// <param name="csRequest"></param>
        public void AddCsHttpRequest(string taskID , string id , NDCsHttpRequest csRequest)
        {
            if(csRequest == null)
            {
                return;
            }
            // Does nothing if the request is null or the task is unknown. Otherwise the request is
            // attached to every resource whose ID matches, not just the first one.
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if(taskItem == null)
            {
                return;
            }
            for (int i = 0; i < taskItem.ResTasks.Count; i++)
            {
                if (taskItem.ResTasks[i].ID.CompareTo(id) == 0)
                {
                    taskItem.ResTasks[i].AddNDCsHttpRequest(csRequest);
                }
            }
        }
       

        /// <summary>
        /// 批量添加下载任务
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="ListResTasks"></param>
        /// <param name="progressAction"></param>
        /// <param name="progressType"></param>
        public void AddBatchDownLoad(string taskID, List<ResDownloadTask> ListResTasks, Action<float>progressAction, InterFaceType progressType)
        {
            TaskItem taskItem = new TaskItem(taskID);
            // The caller's list object itself is stored, not a copy, so later changes to that list
            // show up in the task.
            taskItem.ResTasks = ListResTasks;
            taskItem.GetProgress.InterfaceTypeGet = progressType;
            // As in AddDownLoadObject, a null delegate leaves BatchDownLoadProgress untouched, and
            // the task only reaches the queue if its ID is new.
            if (progressAction != null)
            {
                taskItem.GetProgress.BatchDownLoadProgress = progressAction;
            }
            Instance.AddDownLoadTask(taskID, taskItem);
        }
        /// <summary>
        /// 查询下载任务中某个下载项目的状态
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string CheckResDownloadTaskStatus(string taskID, string id)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null)
            {
                // Returns the status name as text. An unknown task or resource ID returns the name
                // of UnKnow. The first resource with a matching ID decides the result.
                return ResDownloadStatus.UnKnow.ToString();
            }
            for (int i = 0; i < taskItem.ResTasks.Count; i++)
            {
                if (taskItem.ResTasks[i].ID.CompareTo(id) == 0)
                {
                    return taskItem.ResTasks[i].Status.ToString();
                }
            }
            return ResDownloadStatus.UnKnow.ToString();
        }

        /// <summary>
        /// 查询任务管理器中是否存在此任务
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public TaskItem FindDonwLoadTask(string taskID)
        {
            TaskItem taskItem = null;
            // A null or empty ID returns null before the lock is taken, which also keeps a null
            // key away from Dictionary.ContainsKey.
            if (string.IsNullOrEmpty(taskID))
            {
                return taskItem;
            }
            lock (locker)
            {
                if (mTaskItem.ContainsKey(taskID))
                {
                    // Returning inside the lock still releases it, because lock expands to
                    // try/finally.
                    return mTaskItem[taskID];
                }
            }
            return taskItem;
        }

        /// <summary>
        /// 更新 任务
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="taskItem"></param>
        public void UpdateDownloadTasks(string taskID , TaskItem taskItem)
        {
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }
            lock (locker)
            {
                // Only replaces an existing entry. An ID that is not registered is ignored rather
                // than added.
                if (!mTaskItem.ContainsKey(taskID))
                {
                    return;
                }
                mTaskItem[taskID] = taskItem;
            }
        }

        /// <summary>
        /// 更新任务中的进度 回调信息
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="rate"></param>
        public void SetProgressNull(string taskID)
        {
            TaskItem item = FindDonwLoadTask(taskID);
            if (item != null)
            {
                // Only the single-resource progress delegate is cleared. The batch delegate and
                // the other listeners stay attached.
                item.GetProgress.SingledownLoadProgress = null;
            }
        }
        /// <summary>
        /// 更新任务中的进度 回调信息
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="rate"></param>
        public void SetTaskProgress(string taskID,float rate,out TaskItem task)
        {
            if (string.IsNullOrEmpty(taskID))
            {
                task = null;
                return;
            }
            TaskItem item = FindDonwLoadTask(taskID);
            if (item == null)
            {
                task = null;
                return;
            }
            // The rate is rounded to two places before use, so 0.456 becomes 0.46.
            rate = (float)Math.Round(rate, 2);
            // The stored progress value is updated only for single downloads whose first resource
            // is a LOGO. Other tasks only forward the rate to the delegate.
            if (item.GetProgress.InterfaceTypeGet.CompareTo(InterFaceType.SingleDownLoad) == 0 && item.ResTasks[0] != null && item.ResTasks[0].ResParamenterGet.resType.CompareTo(ResType.LOGO) == 0)
            {
                item.GetProgress.DataBytes.progress = rate;
            }
            if (item.GetProgress.SingledownLoadProgress != null)
            {
                /// DownloadProgress 中 progress 采用函数委托获取进度 但是下载库会对 进度进度精确度控制 所以这里转成 固定的值
                item.GetProgress.SingledownLoadProgress( new DownloadProgress(() => { return rate; }));
            }
            // task comes back null when the ID is empty or unknown, so callers must check it
            // before use.
            task = item;
        }
        /// <summary>
        /// 更新总字节数 - 用于下载单个数据块并且之前没有初始化下载字节数专用
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="totalBytes"></param>
        public void UpdateBatchProgressBytes(string taskID, double totalBytes)
        {
            //传入的参数错误
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }
            //找不到传入的任务ID
            TaskItem item = FindDonwLoadTask(taskID);
            if (item == null)
            {
                return;
            }
            //属于此类型的进度回调 
            if (item.GetProgress.DataBytes.totalDownloadedBytes == 0)
            {
                // The total is set only while it is still zero, so the first reported size stays.
                // A later call with a different size changes nothing.
                item.GetProgress.DataBytes.totalDownloadedBytes = totalBytes;
                item.GetProgress.UpdateAddListenerProgress();
            }
        }

       
        /// <summary>
        /// 更新监听
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="taskItem"></param>
        public void UpdateAddListener(string taskID , TaskItem taskItem = null)
        {
            // A task passed in skips the lookup. The other optional TaskItem parameters in this
            // class work the same way.
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                return;
            }
            // Pushes the current status, then the current progress, to whatever listeners the task
            // holds.
            taskItem.UpdateListenerTaskStatus();
            taskItem.GetProgress.UpdateAddListenerProgress();
        }
   
        /// <summary>
        /// 更新批量下载进度 - 根据传入的每一个数据块大小 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="id"></param>
        /// <param name="dataBytes"></param>
        /// <param name="allDatas"></param>
        /// <param name="taskItem"></param>
        public void UpdateBatchProgress(string taskID , string id , double dataBytes, double allDatas ,TaskItem taskItem = null)
        {
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }
            // A task passed in is used as it is, even if its own ID differs from taskID.
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                return;
            }
            // Rebuilds the task's downloaded byte count on every call. The last known count of
            // each resource is summed, with the reporting resource's count replaced by dataBytes.
            lock (dataLocker)
            {
                double size = 0;
                for (int i = 0; i < taskItem.ResTasks.Count; i++)
                {
                    // For a URL resource, the first non-zero allDatas becomes the task total, and
                    // only while the total is still zero.
                    if (taskItem.ResTasks[i].ResParamenterGet.resType.CompareTo(ResType.URL) == 0 && allDatas != 0 && taskItem.GetProgress.DataBytes.totalDownloadedBytes == 0)
                    {
                        taskItem.GetProgress.DataBytes.totalDownloadedBytes = allDatas;
                    }
                    if (taskItem.ResTasks[i].ID.CompareTo(id) == 0)
                    {
                        // The new count is stored for later sums but skipped here, so it is added
                        // once below as dataBytes. If no resource ID matches, dataBytes is still
                        // added on top of all the stored counts.
                        taskItem.ResTasks[i].downloadedBytes = dataBytes;
                        continue;
                    }
                    size += taskItem.ResTasks[i].downloadedBytes;
                }
                // Example: resources A=100 and B=50 are already stored, and C reports 30 with a
                // total of 360. size is 150, the downloaded bytes are 180, and the rate is 180/360
                // = 0.5.
                taskItem.GetProgress.DataBytes.downloadedBytes = size + dataBytes;
                double rate = 0;
                if (taskItem.GetProgress.DataBytes.totalDownloadedBytes.CompareTo(0) != 0)
                {
                    // The rate is capped at 1 and rounded to two places. With a zero total the
                    // rate stays 0.
                    rate = Math.Min(taskItem.GetProgress.DataBytes.downloadedBytes / taskItem.GetProgress.DataBytes.totalDownloadedBytes, 1);
                    rate = Math.Round(rate , 2);
                    //底层传来异常数值 拦截更新进度
                    if (rate != 0)
                    {
                        // Only the stored value is protected from a zero rate; the zero rate still
                        // reaches BatchDownLoadProgress below.
                        taskItem.GetProgress.DataBytes.progress = rate;
                    }  
                }
                //更新进度基于字节的 批量下载回调进度  - 0到1
                taskItem.GetProgress.BatchDownLoadProgress?.Invoke((float)rate);
                //注册 进度信息
                taskItem.GetProgress.PreProgressAction?.Invoke(taskItem.GetProgress.DataBytes);
            }
        }
        /// <summary>
        /// 更新批量下载进度 - 根据传入的下载成功的数据块数量 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="id"></param>
        /// <param name="dataBytes"></param>
        /// <param name="allDatas"></param>
        /// <param name="taskItem"></param>
        public void UpdateBatchProgressBySpecial(string taskID,int successCount , int totalCount , TaskItem taskItem = null)
        {
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                return;
            }
            // Count-based version of UpdateBatchProgress. The ratio comes from
            // DownLoadListProgress, so 3 of 4 gives 0.75. Unlike the byte-based path, a result of
            // 0 is stored as well.
            float result = ProgressCheck.DownLoadListProgress(successCount, totalCount);
            lock (dataLocker)
            {
                //更新 进度 为 属性值
                taskItem.GetProgress.DataBytes.progress = result;
                //更新进度基于字节的 批量下载回调进度  - 0到1
                taskItem.GetProgress.BatchDownLoadProgress?.Invoke(result);
            }
        }

        /// <summary>
        /// 从队列中删除一个下载任务
        /// </summary>
        /// <param name="guID"></param>
        public void DeleteDownLoadTask(string taskID)
        {
            lock (locker)
            {
                //任务管理队列中移除
                if (mTaskItem.ContainsKey(taskID))
                {
                    // Removing the entry neither aborts running requests nor changes the task's
                    // status.
                    mTaskItem.Remove(taskID);
                }
            }
        }
        /// <summary>
        /// 情况所有 下载任务
        /// </summary>
        public void ClearDownLoadTask(string taskID)
        {
            lock (locker)
            {
                // Removes every task whatever its state, without aborting any of them.
                mTaskItem.Clear();
            }
        }
        /// <summary>
        /// 停止管理器内所有 下载中的任务
        /// </summary>
        public void AbortAllTasks()
        {
            List<KeyValuePair<string, TaskItem>> items;
            lock (locker)
            {
                // Copies the entries under the lock and aborts outside it. The lock is held only
                // for the copy, and the loop is not affected if tasks are added or removed
                // meanwhile.
                items = new List<KeyValuePair<string, TaskItem>>(mTaskItem);
            }
            //执行 停止 队列中的所有下载任务
            foreach (var item in items)
            {
                //下载区间的的下载任务进行中断
                if (item.Value.Status.CompareTo(ResDownloadStatus.Continue) == 0 || item.Value.Status.CompareTo(ResDownloadStatus.Request) == 0)
                {
                    // Only Request or Continue tasks that have at least one resource are aborted.
                    // Their Status is not changed here.
                    if (item.Value.ResTasks.Count == 0)
                    {
                        continue;
                    }
                    item.Value.AbortTaskItem();
                }
            }
        }

        /// <summary>
        /// 获得任务状态 用于判定监听进度返回
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="taskItem"></param>
        /// <returns></returns>
        public ResDownloadStatus GetTaskStatus(string taskID , TaskItem taskItem = null)
        {
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                // UnKnow stands both for a task that is not registered and for a task whose own
                // status is UnKnow.
                return ResDownloadStatus.UnKnow;
            }
            return taskItem.Status;
        }

        /// <summary>
        /// 更改任务状态 - 需要判定是否已经变化 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="state"></param>
        public void ChangeTaskState(string taskID , ResDownloadStatus state , bool isChangeDirectly , TaskItem taskItem = null)
        {
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                return;
            }
            // The direct path always applies the new state, after SuccessProgress. It refreshes
            // only the progress listener, not the status listener.
            if (isChangeDirectly)
            {
                taskItem.GetProgress.SuccessProgress();
                taskItem.ChangeTaskItem(state);
                taskItem.GetProgress.UpdateAddListenerProgress();
                return;
            }
            // Otherwise the change applies only to Request or Continue tasks, so a task in Pause
            // that is told Failded stays in Pause. Both listeners are refreshed either way.
            switch (GetTaskStatus(taskID, taskItem))
            {
                case ResDownloadStatus.Request:
                case ResDownloadStatus.Continue:
                    taskItem.ChangeTaskItem(state);
                    break;
            }
            taskItem.UpdateListenerTaskStatus();
            taskItem.GetProgress.UpdateAddListenerProgress();
        }

        /// <summary>
        /// 获得任务进度 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="taskItem"></param>
        public double GetTaskProgress(string taskID,TaskItem taskItem = null)
        {
            if (taskItem == null)
            {
                taskItem = FindDonwLoadTask(taskID);
            }
            if (taskItem == null)
            {
                // Returns 0 for an unknown task, the same value as a task with no progress.
                return 0;
            }
            return taskItem.GetProgress.DataBytes.progress;
        }

        /// <summary>
        /// 下载任务 中断
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callback"></param>
        public void DownloadTaskStop(string taskID, Action<bool> stopSuccessAction)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null)
            {
                //回调中断任务
                stopSuccessAction?.Invoke(false);
                // An unknown ID reports false before logging, the same outcome as a status that
                // cannot be stopped.
                MyDebug.Log("传入的TaskID在内部下载任务队列找不到指定任务", LogType.NONE);
                return;
            }
            // Request, Pause or Continue tasks are reset to 0 progress, marked Stop, aborted, have
            // their cached data cleared, and report true. The statuses listed below report false.
            switch (taskItem.Status)
            {
                case ResDownloadStatus.Request:
                case ResDownloadStatus.Pause:
                case ResDownloadStatus.Continue:
                    {
                        //进度清0
                        taskItem.GetProgress.DataBytes.progress = 0;
                        //更改 任务状态
                        taskItem.ChangeTaskItem(ResDownloadStatus.Stop);
                        //中断任务返回
                        taskItem.AbortTaskItem();
                        //清空下载缓存文件
                        taskItem.ClearCsCache();
                        //回调中断任务
                        stopSuccessAction?.Invoke(true);
                        break;
                    }
                case ResDownloadStatus.UnKnow:
                case ResDownloadStatus.Stop:
                case ResDownloadStatus.Success:
                case ResDownloadStatus.Failded:
                    {
                        //回调中断任务
                        stopSuccessAction?.Invoke(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// 下载任务 暂定
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callback"></param>
        public void DownLoadTaskPause(string taskID ,Action<bool> stopSuccessAction)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null)
            {
                //回调中断任务
                stopSuccessAction?.Invoke(false);
                MyDebug.Log("传入的TaskID在内部下载任务队列找不到指定任务", LogType.NONE);
                return;
            }
            // Pausing is allowed only from Request or Continue. Unlike stopping, it keeps the
            // progress value and does not clear cached data.
            switch (taskItem.Status)
            {
                case ResDownloadStatus.Request:
                case ResDownloadStatus.Continue:
                    {
                        //更改 任务状态
                        taskItem.ChangeTaskItem(ResDownloadStatus.Pause);
                        //中断任务返回
                        taskItem.AbortTaskItem();
                        //回调中断任务
                        stopSuccessAction?.Invoke(true);
                        break;
                    }
                case ResDownloadStatus.UnKnow:
                case ResDownloadStatus.Stop:
                case ResDownloadStatus.Pause:
                case ResDownloadStatus.Success:
                case ResDownloadStatus.Failded:
                    {
                        //回调中断任务
                        stopSuccessAction?.Invoke(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// 下载任务 继续 - 如果是基于BreakPoint 下载方法 则底层会启动 对文件断点判断 
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callback"></param>
        public TaskItem DownLoadTaskContinue(string taskID , out string error , out ProgressData data)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            // data is always a new object. It is filled with the task's byte and progress figures
            // only when the status refuses the change.
            data = new ProgressData();
            if (taskItem == null)
            {
                // For an unknown ID the error text is set and data stays empty.
                error = "找不到此GUID对应的任务";
                return null;
            }
            //为了兼容老的 返回值
            string callback = "";
            // Only Pause can move to Continue; the task is then returned with an empty error
            // string for the caller to act on. Every other status listed returns null, with a
            // message naming that status.
            switch (taskItem.Status)
            {
                case ResDownloadStatus.Pause:
                    {
                        taskItem.ChangeTaskItem(ResDownloadStatus.Continue);
                        break;
                    }
                case ResDownloadStatus.UnKnow:
                case ResDownloadStatus.Request:
                case ResDownloadStatus.Stop:
                case ResDownloadStatus.Continue:
                case ResDownloadStatus.Success:
                case ResDownloadStatus.Failded:
                    {
                        data.progress = taskItem.GetProgress.DataBytes.progress;
                        data.totalDownloadedBytes = taskItem.GetProgress.DataBytes.totalDownloadedBytes;
                        data.downloadedBytes = taskItem.GetProgress.DataBytes.downloadedBytes;
                        callback = "当前任务状态为：" + taskItem.Status.ToString() + " 不能再改变成《 Continue 》状态";
                        taskItem = null;
                        break;
                    }
            }
            error = callback;
            return taskItem;
        }
        /// <summary>
        /// 监听进度
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        public bool AddProgressListener(string taskID , Action<ProgressData> callbask)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            // A null callback also returns false and logs the same not-found warning.
            if (taskItem == null || callbask == null)
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到", LogType.WARRNING);
                ProgressData data = new ProgressData();
                callbask?.Invoke(data);
                return false;
            }
            // Only the first listener is kept. A later one is not stored, but it still gets the
            // immediate replay below, and true is returned.
            if (taskItem.GetProgress.AddProgressListener == null)
            {
                taskItem.GetProgress.AddProgressListener = callbask;
            }
            ResDownloadStatus status = GetTaskStatus(taskID,taskItem);
            // Stop, Pause and Success replay the current progress data at once. UnKnow and Failded
            // send an empty ProgressData. Request and Continue send nothing now.
            switch (status)
            {
                case ResDownloadStatus.Stop:
                case ResDownloadStatus.Pause:
                case ResDownloadStatus.Success:
                    {
                        callbask?.Invoke(taskItem.GetProgress.DataBytes);
                        break;
                    }
                case ResDownloadStatus.UnKnow:
                case ResDownloadStatus.Failded:
                    {
                        ProgressData data = new ProgressData();
                        callbask?.Invoke(data);
                        break;
                    }
            }
            return true;
        }
     
        /// <summary>
        /// 在任务中删除某个进度监听
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        /// <returns></returns>
        public bool RemoveProgressListener(string taskID)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null)
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到",LogType.WARRNING);
                return false;
            }
            // Returns true only when a listener was attached and has now been cleared.
            if (taskItem.GetProgress.AddProgressListener != null)
            {
                taskItem.GetProgress.AddProgressListener = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 监听任务进度
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        public bool AddTaskStatusUpdateListener(string taskID , Action<ResDownloadStatus> callbask)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null || callbask == null)
            {
                // A null callback or an unknown task returns false; any callback that was given
                // receives UnKnow first.
                callbask?.Invoke(ResDownloadStatus.UnKnow);
                MyDebug.Log("传入的任务ID在任务管理器中找不到", LogType.WARRNING);
                return false;
            }
            // The same rule applies as for the progress listener: only the first one is kept.
            if (taskItem.AddTaskStatusListener == null)
            {
                taskItem.AddTaskStatusListener = callbask;
            }
            ResDownloadStatus status = GetTaskStatus(taskID,taskItem);
            // Stop, Pause, Success and Failded replay the current status at once. The other
            // statuses send nothing now.
            switch (status)
            {
                case ResDownloadStatus.Stop:
                case ResDownloadStatus.Pause:
                case ResDownloadStatus.Success:
                case ResDownloadStatus.Failded:
                    {
                        callbask?.Invoke(taskItem.Status);
                        break;
                    }
                case ResDownloadStatus.UnKnow:
                case ResDownloadStatus.Request:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 在任务中移除 一个任务状态监听
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        public bool RemoveTaskStatusUpdateListener(string taskID)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null )
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到", LogType.WARRNING);
                return false;
            }
            if ( taskItem.AddTaskStatusListener != null)
            {
                taskItem.AddTaskStatusListener = null;
                return true;
            }
            return false;
        }
      
        /// <summary>
        /// 获得任务相关信息
        /// </summary>
        /// <param name="taskID"></param>
        public TaskResult GetTaskInfo(string taskID)
        {
            // Filled from the task's progress data and status. For an unknown ID it is returned
            // unfilled, after a warning is logged.
            TaskResult result = new TaskResult();
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null )
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到",LogType.WARRNING);
                return result;
            }
            result.TaskProgress = taskItem.GetProgress.DataBytes;
            result.TaskState = taskItem.Status;
            return result;
        }

        /// <summary>
        /// 获得下载一次进度变化网速回调
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callBack"></param>
        public bool AddNetSpeedUpdateListener(string taskID , Action<double> callBack)
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            // An unknown task or a null callback returns false, and any callback that was given
            // receives 0.
            if (taskItem == null || callBack == null)
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到", LogType.WARRNING);
                callBack?.Invoke(0);
                return false;
            }
            // A speed listener is attached only when none is set and the task is not Failded, Stop
            // or Success; those states get 0 and false. When a listener is already set, the new
            // callback is not stored, but true is returned.
            if (taskItem.GetProgress.AddNetSpeedListener == null)
            {
                if (taskItem.Status.CompareTo(ResDownloadStatus.Failded) == 0 || taskItem.Status.CompareTo(ResDownloadStatus.Stop) == 0 || taskItem.Status.CompareTo(ResDownloadStatus.Success) == 0)
                {
                    callBack?.Invoke(0);
                    return false;
                }
                taskItem.GetProgress.AddNetSpeedListener = callBack;
            }
            return true;
        }
        /// <summary>
        /// Returns true only when a speed listener was set and has now been cleared.
        /// </summary>
        public bool RemoveNetSpeedListener(string taskID )
        {
            TaskItem taskItem = FindDonwLoadTask(taskID);
            if (taskItem == null )
            {
                MyDebug.Log("传入的任务ID在任务管理器中找不到", LogType.WARRNING);
                return false;
            }
            if (taskItem.GetProgress.AddNetSpeedListener != null)
            {
                taskItem.GetProgress.AddNetSpeedListener = null;
                return true;
            }
            return false;
        }
        #endregion
    }
}
