/*
 * Turns download results into task state changes and progress callbacks. Both entry points look
 * the task up in DownloadQueueMgr, apply the outcome through ChangeTaskState, and then call the
 * caller's progress delegate. DownLoadListProgress supplies the count-based ratio used for
 * batches.
 */
using System;

namespace GarreLor
{
    /// <summary>
    /// 进度检查器
    /// </summary>
    class ProgressCheck
    {
        /// <summary>
        /// 进度检查方法 - 单个数据块专用
        /// </summary>
        /// <param name="errmsg"></param>
        internal static void ProgressSingleGet(Action<DownloadProgress> progressAction, string errmsg , string taskID)
        {
            //查询当前 progerss 是否需要 回调出去
            var task = DownloadQueueMgr.Instance.FindDonwLoadTask(taskID);

            DownloadProgress downLoadProgress;
            // Any non-empty message counts as failure. The change to Failded is conditional and
            // applies only while the task is in Request or Continue, whereas Success is set
            // directly.
            if (!string.IsNullOrEmpty(errmsg))
            {
                //更新任务状态
                DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Failded, false, task);
                downLoadProgress = new DownloadProgress(() => { return 0; });
            }
            else
            {
                //更新任务状态
                DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Success, true, task);
                downLoadProgress = new DownloadProgress(() => { return 1; });
            }
            if (progressAction != null)
            {
                // For this exact message the task state has already been updated, but the caller's
                // progress delegate is not called.
                if (!string.IsNullOrEmpty(errmsg) && errmsg.CompareTo("下载任务中断") == 0)
                {
                    return;
                }
                progressAction(downLoadProgress);
            }
        }
        
        /// <summary>
        /// 进度检查方法 - 多个数据块
        /// </summary>
        /// <param name="progressAction"></param>
        /// <param name="succesCount"></param>
        /// <param name="totalCount"></param>
        internal static void ProgressBatchGet(Action<float> progressAction,int successCount , int totalCount, string taskID, string isFinish = "")
        {
            //查询当前 progerss 是否需要 回调出去
            var task = DownloadQueueMgr.Instance.FindDonwLoadTask(taskID);
            float result = DownLoadListProgress(successCount, totalCount);

            // A zero ratio is not stored, so an earlier progress value is kept while nothing has
            // succeeded yet.
            if (task != null && result != 0)
            {
                task.GetProgress.DataBytes.progress = result;
            }
            if (!string.IsNullOrEmpty(isFinish))
            {
                // Finishing with every item successful marks Success; any shortfall, such as 9 of
                // 10, marks Failded.
                if (successCount.CompareTo(totalCount) == 0)
                {
                    DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Success, true, task);
                }
                else
                {
                    DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Failded, false, task);
                }
            }
            if (progressAction != null)
            {
                progressAction(result);
            }
        }

        public static float DownLoadListProgress(int existFiles, int totalFiles)
        {
            float tempExistFiles = (float)existFiles;
            float tempTotalFiles = (float)totalFiles;
            // Returns a 0 to 1 ratio rounded to two places. For example, 2 of 3 gives 0.6667, then
            // 0.67, and 5 of 4 is capped at 1. A total below 1 returns 0, which also avoids
            // dividing by zero.
            if (tempTotalFiles < 1)
            {
                return 0;
            }
            float value = (float)System.Math.Min(tempExistFiles / tempTotalFiles, 1);
            return ((float)Math.Round(value, 2));
        }
    }
}
