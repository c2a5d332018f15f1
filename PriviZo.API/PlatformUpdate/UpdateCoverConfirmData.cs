namespace PriviZo.API.PlatformUpdate
{
    /// <summary>
    /// What the updater asks to cover: its update type ("normal", "force" or "silence").
    /// </summary>
    public class UpdateCoverConfirmData
    {
        public string lpcsUpdateType;
    }
}
