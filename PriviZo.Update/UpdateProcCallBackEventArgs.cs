using System;
using PriviZo.API.PlatformUpdate;

namespace PriviZo.Update
{
    /// <summary>
    /// An updater progress step and, for a downloaded package, what it asks to cover.
    /// </summary>
    public class UpdateProcCallBackEventArgs : EventArgs
    {
        public UpdateProcCallBackType Type { get; set; }

        public UpdateCoverConfirmData CoverConfirmData { get; set; }
    }
}
