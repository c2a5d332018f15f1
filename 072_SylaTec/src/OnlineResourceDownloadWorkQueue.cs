/*
 * Queues OnlineResourceDownloadWork items, one per guid, and hands each result to every caller
 * that asked for that guid. Callbacks are kept as a list and called one by one in request order.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;

namespace SylaTec
{
    public class OnlineResourceDownloadWorkQueue : WorkQueue
    {
        protected readonly Dictionary<string, List<Action<string, string,bool>>> WaitActionDict = new Dictionary<string, List<Action<string, string,bool>>>();
        public void CreateWork(string guid, string savePath, Action<string, string,bool> callback)
        {
            if (!WaitActionDict.ContainsKey(guid))
            {
                // Only the first request creates a work, so its savePath is the one used. Later
                // requests for the same guid just add their callback, and their savePath is
                // ignored.
                WaitActionDict.Add(guid, new List<Action<string, string,bool>>() { callback });
                var work = new OnlineResourceDownloadWork()
                {
                    Guid = guid,
                    SavePath = savePath
                };
                AddWork(work);
            }
            else
            {
                WaitActionDict[guid].Add(callback);
            }
        }

        protected override void DoResult(Work work)
        {
            base.DoResult(work);
            var downloadWork = work as OnlineResourceDownloadWork;
            if (downloadWork != null)
            {
                if (WaitActionDict.ContainsKey(downloadWork.Guid))
                {
                    var callbackList = WaitActionDict[downloadWork.Guid];
                    // The entry is removed before any callback runs, so a callback that requests
                    // the same guid again gets a fresh work.
                    WaitActionDict.Remove(downloadWork.Guid);
                    callbackList?.ForEach((callback) =>
                    {
                        // Each callback has its own try, so one that throws is logged and the rest
                        // still run.
                        try
                        {
                            // Instance callbacks whose Target is null are skipped.
                            if (callback != null && (callback.Target != null || callback.Method.IsStatic))
                            {
                                callback(downloadWork.Guid, downloadWork.SavePath, downloadWork.IsDownload);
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
            WaitActionDict.Clear();
        }
    }
}
