using System;
using PriviZo.API.PlatformUpdate;

namespace PriviZo.Update
{
    /// <summary>
    /// The answer of an update check.
    /// </summary>
    public class UpdateCheckCallBackEventArgs : EventArgs
    {
        public DetectResult DetectResultData { get; set; }
    }
}
