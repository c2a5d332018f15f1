/*
 * Runs asset downloads through the base WorkQueue, merging repeated requests for the same guid and
 * remembering stopped works so they can resume. CreateWork does one of three things: it revives a
 * stopped work, attaches callbacks to a pending one, or adds a new AssetBundleDownloadWork. Finish
 * callbacks wait in WaitActionDict until DoResult fires them once with the success flag. The
 * EnqueueQueue override gives smaller Order values priority by pushing works with a larger Order
 * behind the one just queued.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using GarreLor;

namespace SylaTec
{
    public class AssetBundleDownloadWorkQueue : WorkQueue
    {
        /// <summary>
        /// Holds one combined finish delegate per guid. An entry lives from the first request until
        /// DoResult or Release, and it survives StopWork.
        /// </summary>
        protected readonly Dictionary<string, Action<string,bool>> WaitActionDict = new Dictionary<string, Action<string,bool>>();
        /// <summary>
        /// Works removed by StopWork, kept with their TaskId so that a later CreateWork for the
        /// same guid resumes the paused download instead of starting another.
        /// </summary>
        protected readonly Dictionary<string, Work> StopWrokDict = new Dictionary<string, Work>();
        
        public void CreateWork(string guid, int order, Action<string,bool> finishCallback,Action<string,float> progressCallback)
        {
            if (StopWrokDict.ContainsKey(guid))
            {
                var work = StopWrokDict[guid];
                StopWrokDict.Remove(guid);
                if (progressCallback != null && work is AssetBundleDownloadWork stoppedWork)
                {
                    stoppedWork.ProgressCallback += progressCallback;
                }
                // Combining with a missing or null entry gives finishCallback alone.
                WaitActionDict.TryGetValue(guid, out var waitAction);
                WaitActionDict[guid] = waitAction + finishCallback;
                // AddWork accepts this work because StopWork already removed the guid from
                // WorkDict. The order argument is not applied on this path.
                AddWork(work);
            }
            else if (WaitActionDict.ContainsKey(guid))
            {
                if (WorkDict[guid] is AssetBundleDownloadWork work)
                {
                    if (progressCallback != null)
                    {
                        work.ProgressCallback += progressCallback;
                    }
                    if (WaitActionDict[guid] != null)
                    {
                        WaitActionDict[guid] += finishCallback;
                    }
                    else
                    {
                        WaitActionDict[guid] = finishCallback;
                    }

                    // Re-enqueuing with the work's existing Order makes works with a larger Order
                    // yield to it. When the orders match, nothing moves.
                    if(order != work.Order)
                    {
                        EnqueueQueue(guid);
                    }
                }
            }
            else
            {
                WaitActionDict.Add(guid, finishCallback);
                var work = new AssetBundleDownloadWork()
                {
                    Guid = guid,
                    Order = order,
                    ProgressCallback = progressCallback
                };
                AddWork(work);
            }
        }

        protected override void EnqueueQueue(string guid)
        {
            if (WorkDict[guid] is AssetBundleDownloadWork work)
            {
                // Selects active works that rank below this one: a larger Order, and a State that
                // is neither Completed nor Stop.
                Predicate<string> predicate = (id) => WorkDict[id] is AssetBundleDownloadWork w
                                                      && w.Order > work.Order
                                                      && w.State != WorkState.Completed
                                                      && w.State != WorkState.Stop;
                List<string> easyRunningWorks = RunningWork.FindAll(predicate);
                List<string> easyWaitingWorks = WaitingWork.FindAll(predicate);
                // Example: waiting is [C(order 3)], B(order 2) is running, and A(order 1) is
                // enqueued. The base call gives [C, A]; delaying B pauses it and gives [C, A, B];
                // delaying C gives [A, B, C], so A starts next.
                base.EnqueueQueue(guid);
                easyRunningWorks.ForEach(DelayWork);
                easyWaitingWorks.ForEach(DelayWork);
            }
        }

        public bool IsAssetBundleDownlading(string guid)
        {
            // True only while the work is running, not while it waits in the queue.
            return !string.IsNullOrEmpty(guid) && RunningWork.Contains(guid);
        }

        public void AddWorkListener(string guid, Action<string, bool> finishCallback, Action<string, float> progressCallback)
        {
            if (WorkDict.ContainsKey(guid))
            {
                // Replaces rather than adds, so earlier finish and progress callbacks for this
                // guid are dropped.
                WaitActionDict[guid] = finishCallback;
                if (WorkDict[guid] is AssetBundleDownloadWork work)
                {
                    work.ProgressCallback = progressCallback;
                }
            }
        }

        public override Work StopWork(string guid)
        {
            var work = base.StopWork(guid);
            if(work != null)
            {
                StopWrokDict[guid] = work;
            }
            return work;
        }

        protected override void DoResult(Work work)
        {
            base.DoResult(work);
            if (work is AssetBundleDownloadWork)
            {
                var result = work as AssetBundleDownloadWork;
                if (WaitActionDict.ContainsKey(result.Guid))
                {
                    var callback = WaitActionDict[result.Guid];
                    WaitActionDict.Remove(result.Guid);
                    try
                    {
                        // For a combined delegate, Target and Method describe its last entry. If
                        // one handler throws, the later ones are not run, and the exception is
                        // logged.
                        if (callback != null && (callback.Target != null || callback.Method.IsStatic))
                        {
                            // Failded and LIMITED both report false.
                            callback(result.Guid, result.Status==ResDownloadStatus.Success);
                        }
                    }
                    catch (Exception e)
                    {
                        LogHelper.LogError(e);
                    }
                }
            }
        }

        public override void Release()
        {
            foreach (var item in WorkDict.Values)
            {
                if (item is AssetBundleDownloadWork w)
                {
                    w.RealStop();
                }
            }
            // base.Release stops the remaining works through the StopWork override, which refills
            // StopWrokDict. That is why the dictionary is cleared only afterwards.
            base.Release();
            RunningWork.Clear();
            WaitingWork.Clear();
            WaitActionDict.Clear();
            StopWrokDict.Clear();
        }
    }
}
