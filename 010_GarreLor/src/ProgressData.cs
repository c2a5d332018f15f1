namespace GarreLor
{
    /// <summary>
    /// A download task's progress: 0..1 and the bytes.
    /// </summary>
    public class ProgressData
    {
        public double progress;
        public double downloadedBytes;
        public double totalDownloadedBytes;
    }
}
