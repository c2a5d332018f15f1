namespace Text2Audio
{
    /// <summary>
    /// The MSC login settings; ToString gives the MSPLogin parameters.
    /// </summary>
    public class Config
    {
        public string appid;
        public string work_dir = ".";

        public override string ToString()
        {
            return string.Format("appid = {0}, work_dir = {1}", appid, work_dir);
        }
    }
}
