using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// The download size of a list of resources, with each one's.
    /// </summary>
    public class FilesByteSize
    {
        public double TotalBytes;
        public string Error;
        public List<SingleModelSize> Sizes;

        public FilesByteSize(double totalBytes, string error, List<SingleModelSize> sizes)
        {
            TotalBytes = totalBytes;
            Error = error;
            Sizes = sizes;
        }
    }
}
