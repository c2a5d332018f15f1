namespace PriviZo.API.PlatformUpdate
{
    /// <summary>
    /// One updater statistics event: its type (1 check, 2 download begun, 3 download finished, 4 cover begun,
    /// 5 cover finished, 6 cancelled, 7 process closed) and its time.
    /// </summary>
    public class UpdateStatisticsData
    {
        public int nEventType;
        public long ullEventTime;
    }
}
