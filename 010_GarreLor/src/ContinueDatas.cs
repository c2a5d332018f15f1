using System.Collections.Generic;

namespace GarreLor
{
    /// <summary>
    /// The results of a continued download task.
    /// </summary>
    public class ContinueDatas
    {
        public List<DataInfo> DataInfos = new List<DataInfo>();
        public string Error = "";
    }
}
