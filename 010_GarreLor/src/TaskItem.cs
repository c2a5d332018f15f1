using System;
using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// A download task (the id ResFactory hands back): its items, its state and its progress.
    /// </summary>
    internal class TaskItem
    {
        public string TaskID;
        public List<ResDownloadTask> ResTasks = new List<ResDownloadTask>();
        public ResDownloadStatus Status = ResDownloadStatus.Request;
        public TaskProgress GetProgress = new TaskProgress();

        /// <summary>
        /// Told each new state of the task.
        /// </summary>
        public Action<ResDownloadStatus> AddTaskStatusListener;

        private ResDownloadStatus toldStatus = ResDownloadStatus.Request;

        public TaskItem(string taskID)
        {
            TaskID = taskID;
        }

        public void ChangeTaskItem(ResDownloadStatus status)
        {
            Status = status;
            foreach (ResDownloadTask task in ResTasks)
            {
                task.Status = status;
            }
            UpdateListenerTaskStatus();
        }

        /// <summary>
        /// Tells the status listener the state, once each change.
        /// </summary>
        public void UpdateListenerTaskStatus()
        {
            if (AddTaskStatusListener != null && toldStatus != Status)
            {
                toldStatus = Status;
                AddTaskStatusListener(Status);
            }
        }

        /// <summary>
        /// Stops the items' transfers.
        /// </summary>
        public void AbortTaskItem()
        {
            foreach (ResDownloadTask task in ResTasks)
            {
                task.Abort();
            }
        }

        /// <summary>
        /// Deletes what the items' transfers left in the temporary folder.
        /// </summary>
        public void ClearCsCache()
        {
            foreach (ResDownloadTask task in ResTasks)
            {
                task.ClearCache();
            }
        }
    }
}
