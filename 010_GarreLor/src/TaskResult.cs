namespace GarreLor
{
    /// <summary>
    /// A download task's state and progress.
    /// </summary>
    public class TaskResult
    {
        public ProgressData TaskProgress = new ProgressData();
        public ResDownloadStatus TaskState;
    }
}
