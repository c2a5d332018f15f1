namespace PriviZo.API.PlatformUpdate
{
    /// <summary>
    /// The answer of an update check: whether a newer version exists and its update type ("normal", "force"
    /// or "silence").
    /// </summary>
    public class DetectResult
    {
        public bool bHasUpdate;
        public string lpcsUpdateType;
    }
}
