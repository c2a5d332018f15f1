/*
 * Queues page snapshot jobs keyed by page id and sends each finished job to every callback that
 * asked for that page. The first CreateWork for an id queues one PageSnapshotWork. Later requests
 * made before that work finishes only add callbacks to WaitActionDict, so one snapshot serves them
 * all. When the base queue hands back the finished work, DoResult calls that id's callbacks and
 * forgets the id.
 */
using System;
using System.Collections.Generic;
using GalroRo;
using SylaTec;
namespace EltaTix
{
    public class PageSnapshotWork : Work
    {
        public string PageId;

        public override void Do()
        {
            base.Do();
            var gpage = FileManager.Instance.CurrentFile?.GetPageById(PageId);
            if (gpage != null)
            {
                SnapshotHandler.SnapshotPageImmediately(gpage, false);
            }

            // Called even when there is no current file or no page with this id, so waiting
            // callbacks still fire.
            Complete();
        }
    }

    public class PageSpanshotWorkQueue : WorkQueue
    {
        protected readonly Dictionary<string, List<Action<string>>> WaitActionDict = new Dictionary<string, List<Action<string>>>();

        public void CreateWork(string pageId, Action<string> callback)
        {
            if (!WaitActionDict.ContainsKey(pageId))
            {
                WaitActionDict.Add(pageId, new List<Action<string>> {callback});
                var work = new PageSnapshotWork()
                {
                    PageId = pageId
                };
                AddWork(work);
            }
            else
            {
                WaitActionDict[pageId].Add(callback);
            }
        }

        protected override void DoResult(Work work)
        {
            base.DoResult(work);
            if (work is PageSnapshotWork pageSnapshotWork)
            {
                if (WaitActionDict.ContainsKey(pageSnapshotWork.PageId))
                {
                    var actions = WaitActionDict[pageSnapshotWork.PageId];
                    // The entry is removed before the callbacks run, so a CreateWork for the same
                    // id made from inside a callback queues a new snapshot.
                    WaitActionDict.Remove(pageSnapshotWork.PageId);
                    actions?.ForEach(callback =>
                    {
                        try
                        {
                            // Skips null callbacks and instance callbacks with no target. An
                            // exception from one callback is logged and the rest still run.
                            if (callback != null && (callback.Target != null || callback.Method.IsStatic))
                            {
                                callback(pageSnapshotWork.PageId);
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
