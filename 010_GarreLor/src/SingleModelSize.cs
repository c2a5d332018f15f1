namespace GarreLor
{
    /// <summary>
    /// The download size of one resource, or why it is unknown.
    /// </summary>
    public class SingleModelSize
    {
        public string ResourceId;
        public double Size;
        public string Error;

        public SingleModelSize(string resourceId, double size, string error)
        {
            ResourceId = resourceId;
            Size = size;
            Error = error;
        }
    }
}
