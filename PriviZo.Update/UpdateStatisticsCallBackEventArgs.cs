using System;
using PriviZo.API.PlatformUpdate;

namespace PriviZo.Update
{
    /// <summary>
    /// One updater statistics event.
    /// </summary>
    public class UpdateStatisticsCallBackEventArgs : EventArgs
    {
        public UpdateStatisticsData StatisticsData { get; set; }
    }
}
