namespace GarreLor
{
    /// <summary>
    /// A logo request of a task, and its result (LocalPath or ErrorMsg).
    /// </summary>
    public class DownLoadLogoData
    {
        public LogoModel logoModel;
        public string taskID = "";
        public string Id = "";
        public string LocalPath = "";
        public string ErrorMsg = "";

        public DownLoadLogoData()
        {
        }

        public DownLoadLogoData(LogoModel model, string taskID)
        {
            logoModel = model;
            this.taskID = taskID;
        }
    }
}
