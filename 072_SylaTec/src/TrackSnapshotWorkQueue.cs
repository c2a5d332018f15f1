/*
 * Queues TrackSnapshotWork items keyed by track index. Requests for the same index are merged, and
 * every waiting callback gets the texture when the snapshot completes.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using PriviZo.Snapshot;
using UnityEngine;

namespace SylaTec
{
    public class TrackSnapshotWorkQueue : WorkQueue
    {
        protected readonly Dictionary<int, List<Action<int,Texture>>> WaitActionDict = new Dictionary<int, List<Action<int,Texture>>>();

        public void CreateTask(int index,Action<int,Texture> callback)
        {
            // Only the first request for an index creates a work. AddWork gives that work a fresh
            // GUID because its Guid is left empty.
            if (!WaitActionDict.ContainsKey(index))
            {
                WaitActionDict.Add(index, new List<Action<int,Texture>>() { callback });
                var work = new TrackSnapshotWork()
                {
                    Index = index
                };
                AddWork(work);
            }
            else
            {
                WaitActionDict[index].Add(callback);
            }
        }

        protected override void DoResult(Work work)
        {
            base.DoResult(work);
            var trackSnapshotWork = work as TrackSnapshotWork;
            if (trackSnapshotWork != null)
            {
                if (WaitActionDict.ContainsKey(trackSnapshotWork.Index))
                {
                    var callbackList = WaitActionDict[trackSnapshotWork.Index];
                    // The entry is removed before any callback runs, so a callback that asks for
                    // the same index again starts a new snapshot.
                    WaitActionDict.Remove(trackSnapshotWork.Index);
                    callbackList?.ForEach((callback) =>
                    {
                        try
                        {
                            // Instance callbacks with a null Target are skipped. Each callback's
                            // exception is logged without stopping the others.
                            if (callback != null && (callback.Target != null || callback.Method.IsStatic))
                            {
                                callback(trackSnapshotWork.Index,trackSnapshotWork.Texture);
                            }
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }
                    });
                }
            }
        }

        public override void Release()
        {
            base.Release();
            // base.Release stops pending works without calling DoResult, so their waiting
            // callbacks are dropped uncalled.
            WaitActionDict.Clear();
        }
    }
}
