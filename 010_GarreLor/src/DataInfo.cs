namespace GarreLor
{
    /// <summary>
    /// The result of one item of a continued download task.
    /// </summary>
    public class DataInfo
    {
        public string Id = "";
        public string ResourceID = "";
        public string LocalPath = "";
        public string ErrorMsg = "";
        public ResFactoryErrorCode ErrorCode;

        public DataInfo()
        {
        }

        public DataInfo(string resourceId, string localPath, string errorMsg)
        {
            ResourceID = resourceId;
            LocalPath = localPath;
            ErrorMsg = errorMsg;
        }
    }
}
