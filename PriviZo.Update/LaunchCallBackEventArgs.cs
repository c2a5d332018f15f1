using System;

namespace PriviZo.Update
{
    /// <summary>
    /// The updater asks the running program to quit so that it can launch the new version.
    /// </summary>
    public class LaunchCallBackEventArgs : EventArgs
    {
    }
}
