/*
 * Wraps one asset download from the ResFactory singleton as a queue Work item, keyed by its Guid.
 * The first Do asks ResFactory for a task id and subscribes to that task's progress and status
 * updates. Later Do calls, after the queue has paused the work, continue the same task. A status
 * update with a final value calls Complete, which drops both listeners and which the owning
 * WorkQueue picks up on its next pass.
 */
using System;
using ND3DPPTCommon;
using UnityEngine;
using GarreLor;
using Random = System.Random;

namespace SylaTec
{
    public class AssetBundleDownloadWork : Work
    {
        /// <summary>
        /// Empty until the first Do. Once set, Do, Pause, Stop and RealStop all act on this id, so
        /// a work resumed after Stop continues the same task.
        /// </summary>
        public string TaskId;
        /// <summary>
        /// Priority used by AssetBundleDownloadWorkQueue.EnqueueQueue: works with a larger value
        /// are pushed behind this one.
        /// </summary>
        public int Order = 0;
        public float Progress;
        public ResDownloadStatus Status;
        public Action<string,float> ProgressCallback;
        
        public override void Do()
        {
            base.Do();
            if (string.IsNullOrEmpty(TaskId))
            {
                TaskId = ResFactory.Instance.GetAssetFile(Guid,null);
                AddListener(TaskId);
            }
            else
            {
                ResFactory.Instance.DownloadTaskContinue(TaskId, null);
            }
        }
        
        private void AddListener(string taskId)
        {
            ResFactory.Instance.AddProgressListener(taskId, (progressData) =>
            {
                Progress = (float)progressData.progress;
                // Exceptions thrown by the caller's callback are logged here, so they do not
                // escape from the listener.
                try
                {
                    ProgressCallback?.Invoke(Guid,Progress);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            });
            ResFactory.Instance.AddTaskStatusUpdateListener(taskId, (status) =>
            {
                Status = status;
                // Failded, LIMITED and Success all end the work, but the queue reports success
                // only for Success.
                if (Status == ResDownloadStatus.Failded
                    || Status == ResDownloadStatus.LIMITED
                    || Status == ResDownloadStatus.Success)
                {
                    Complete();
                }
            });
        }
        
        public override void Pause()
        {
            base.Pause();
            if (!string.IsNullOrEmpty(TaskId))
            {
                ResFactory.Instance.DownloadTaskPause(TaskId);
            }
        }

        /// <summary>
        /// Stop only pauses the download task and keeps TaskId, so the queue can resume it later.
        /// RealStop is what ends the task.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            if (!string.IsNullOrEmpty(TaskId))
            {
                ResFactory.Instance.DownloadTaskPause(TaskId);
            }
        }

        public void RealStop()
        {
            if (!string.IsNullOrEmpty(TaskId))
            {
                ResFactory.Instance.DownloadTaskStop(TaskId);
            }
            RemoveListener();
        }
        
        protected override void Complete()
        {
            base.Complete();
            RemoveListener();
        }

        private void RemoveListener()
        {
            if (!string.IsNullOrEmpty(TaskId))
            {
                ResFactory.Instance.RemoveProgressListener(TaskId);
                ResFactory.Instance.RemoveTaskStatusUpdateListener(TaskId);
            }
        }
    }
}
