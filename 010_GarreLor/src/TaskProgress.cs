using System;

namespace GarreLor
{
    /// <summary>
    /// The progress of a download task and who is told about it.
    /// </summary>
    internal class TaskProgress
    {
        public InterFaceType InterfaceTypeGet;
        public ProgressData DataBytes = new ProgressData();

        /// <summary>
        /// Told the progress of a single download (0..1).
        /// </summary>
        public Action<DownloadProgress> SingledownLoadProgress;

        /// <summary>
        /// Told the progress of a batch (0..1).
        /// </summary>
        public Action<float> BatchDownLoadProgress;

        /// <summary>
        /// Told the bytes of a pre-download.
        /// </summary>
        public Action<ProgressData> PreProgressAction;

        /// <summary>
        /// The listeners added through ResFactory: the progress and the speed (bytes a second) at each change.
        /// </summary>
        public Action<ProgressData> AddProgressListener;
        public Action<double> AddNetSpeedListener;

        private double lastBytes;
        private DateTime lastTime = DateTime.Now;

        /// <summary>
        /// The task is done: all of its bytes are in.
        /// </summary>
        public void SuccessProgress()
        {
            DataBytes.progress = 1;
            if (DataBytes.totalDownloadedBytes > 0)
            {
                DataBytes.downloadedBytes = DataBytes.totalDownloadedBytes;
            }
        }

        /// <summary>
        /// Tells the listeners the progress, and the speed since the last change.
        /// </summary>
        public void UpdateAddListenerProgress()
        {
            AddProgressListener?.Invoke(DataBytes);
            if (AddNetSpeedListener != null && DataBytes.downloadedBytes != lastBytes)
            {
                DateTime now = DateTime.Now;
                double seconds = Math.Max((now - lastTime).TotalSeconds, 0.001);
                AddNetSpeedListener(Math.Max(DataBytes.downloadedBytes - lastBytes, 0) / seconds);
                lastBytes = DataBytes.downloadedBytes;
                lastTime = now;
            }
        }
    }
}
