using System;
using UnityEngine;

namespace PriviZo.Snapshot
{
    /// <summary>
    /// One snapshot: what it is of (a page's root object, or what SnapshotTarget was given), the
    /// camera that takes it (from OnCameraReady), the texture taken (in OnSnapshotCompeleted) and
    /// whether it was taken synchronously.
    /// </summary>
    public class SnapshotEventArgs : EventArgs
    {
        public object Target { get; set; }

        public Camera Camera { get; set; }

        public Texture2D Texture { get; set; }

        public bool IsSyncSnap { get; set; }
    }
}
