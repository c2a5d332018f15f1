/*
 * Requests a snapshot of the track at Index and completes with the resulting texture. It
 * subscribes to the global snapshot event when constructed and unsubscribes in Complete.
 */
using System;
using PriviZo.Snapshot;
using UnityEngine;

namespace SylaTec
{
    public class TrackSnapshotWork : Work
    {
        public int Index;
        public Texture2D Texture;

        public TrackSnapshotWork()
        {
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotCompeletedEvent;
        }

        public override void Do()
        {
            base.Do();
            SnapshotHandler.SnapshotTrack(Index, this);
        }

        private void OnSnapshotCompeletedEvent(object sender, SnapshotEventArgs e)
        {
            // Events for other targets are ignored, since each request passes this work as its
            // target.
            if (e?.Target == this)
            {
                Texture = e.Texture;
                Complete();
            }
        }

        protected override void Complete()
        {
            base.Complete();
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotCompeletedEvent;
        }
    }
}
