/*
 * Provides the base work item and the queue that schedules it. AddWork stores a work by Guid,
 * appends it to WaitingWork, and starts a StartQueue coroutine if none is running. Each pass of
 * that loop collects Completed running works, starts the waiting head when a slot is free, and
 * ends once WorkDict is empty. A work signals its end only by setting State to Completed; the
 * queue finds this by polling, then removes the work and calls DoResult, which subclasses override
 * to report results.
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;

namespace SylaTec
{
    /// <summary>
    /// 单个任务
    /// </summary>
    public abstract class Work
    {
        /// <summary>
        /// 任务唯一标识
        /// </summary>
        public string Guid;
        /// <summary>
        /// 任务状态
        /// </summary>
        public WorkState State;
        
        /// <summary>
        /// 做任务
        /// </summary>
        public virtual void Do()
        {
            State = WorkState.Running;
        }
        /// <summary>
        /// 暂停任务
        /// </summary>
        public virtual void Pause()
        {
            State = WorkState.Waiting;
        }
        /// <summary>
        /// 停止任务
        /// </summary>
        public virtual void Stop()
        {
            State = WorkState.Stop;
        }
        /// <summary>
        /// 完成任务/结束任务
        /// </summary>
        protected virtual void Complete()
        {
            // This is the only state the queue treats as finished. A work that never reaches it
            // stays in RunningWork and keeps its slot.
            State = WorkState.Completed;
        }
    }
    
    /// <summary>
    /// 任务队列
    /// </summary>
    public abstract class WorkQueue
    {
        /// <summary>
        /// 所有的任务列表
        /// </summary>
        protected readonly Dictionary<string, Work> WorkDict = new Dictionary<string, Work>();
        /// <summary>
        /// 正在执行的任务列表
        /// </summary>
        protected readonly List<string> RunningWork = new List<string>();
        /// <summary>
        /// 正在等待的任务列表
        /// </summary>
        protected readonly List<string> WaitingWork = new List<string>();
        /// <summary>
        /// 同时执行任务的数量
        /// </summary>
        public int MaxWorkCount = 1;
        
        /// <summary>
        /// Set while the StartQueue coroutine runs. It is cleared when the loop ends, so the next
        /// EnqueueQueue starts a new one.
        /// </summary>
        private Task _startQueueTask;

        /// <summary>
        /// 添加任务
        /// </summary>
        public virtual string AddWork(Work work)
        {
            string guid = null;
            if (work != null)
            {
                bool isAddWork = false;
                // A work without a Guid gets a new one. A work whose Guid is already in WorkDict
                // is ignored, and null is returned.
                if (string.IsNullOrEmpty(work.Guid))
                {
                    work.Guid = System.Guid.NewGuid().ToString();
                    isAddWork = true;
                }
                else if (!WorkDict.ContainsKey(work.Guid))
                {
                    isAddWork = true;
                }
                if (isAddWork)
                {
                    guid = work.Guid;
                    lock (WorkDict)
                    {
                        WorkDict[work.Guid] = work;
                    }
                    EnqueueQueue(guid);
                }
            }
            return guid;
        }
        /// <summary>
        /// 任务入队
        /// </summary>
        protected virtual void EnqueueQueue(string guid)
        {
            // A guid that is already waiting keeps its place and its state.
            if (!WaitingWork.Contains(guid))
            {
                lock (WaitingWork)
                {
                    WaitingWork.Add(guid);
                    if (WorkDict.ContainsKey(guid))
                    {
                        WorkDict[guid].State = WorkState.Waiting;
                    }
                }
                if (_startQueueTask == null)
                {
                    _startQueueTask = Task.CreateTask(StartQueue());
                }
            }
        }

        IEnumerator StartQueue()
        {
            while (true)
            {
                if (RunningWork.Count > 0)
                {
                    // Guids no longer in WorkDict are collected too, and CompleteWork then just
                    // drops them from the lists.
                    List<string> completeds = RunningWork.FindAll((guid) => !WorkDict.ContainsKey(guid) || WorkDict[guid].State == WorkState.Completed);
                    completeds.ForEach(CompleteWork);
                }

                // A MaxWorkCount of zero or less means no limit, and at most one waiting work
                // starts per pass. Example: with MaxWorkCount 2 and three works added at once, one
                // starts on each of the first two passes, and the third waits until a pass finds
                // one completed.
                if (MaxWorkCount <= 0 || RunningWork.Count < MaxWorkCount)
                {
                    if (WaitingWork.Count > 0)
                    {
                        var guid = WaitingWork[0];
                        DoWork(guid);
                    }
                }

                // The loop exits only when WorkDict is empty. Otherwise it yields and checks again
                // on its next step.
                if (WorkDict.Count == 0)
                {
                    break;
                }
                yield return null;
            }
            _startQueueTask = null;
        }

        protected virtual void DoWork(string guid)
        {
            lock (WaitingWork)
            {
                // The guid leaves WaitingWork even if its work is gone, so a stale guid cannot
                // stay at the head.
                WaitingWork.Remove(guid);
            }
            if (WorkDict.ContainsKey(guid))
            {
                lock (RunningWork)
                {
                    RunningWork.Add(guid);
                }
                Work work = WorkDict[guid];
                work.Do();
            }
        }

        /// <summary>
        /// 延后执行任务
        /// </summary>
        public void DelayWork(string guid)
        {
            // A running work goes back to the tail of WaitingWork and is paused. A waiting work
            // moves to the tail, or is dropped if it is no longer in WorkDict.
            if (!string.IsNullOrEmpty(guid))
            {
                if (RunningWork.Contains(guid))
                {
                    lock (RunningWork)
                    {
                        RunningWork.Remove(guid);
                    }
                    if (WorkDict.ContainsKey(guid))
                    {
                        lock (WaitingWork)
                        {
                            WaitingWork.Add(guid);
                        }
                        Work work = WorkDict[guid];
                        work.Pause();
                    }
                }
                else if (WaitingWork.Contains(guid))
                {
                    lock (WaitingWork)
                    {
                        WaitingWork.Remove(guid);
                        if (WorkDict.ContainsKey(guid))
                        {
                            WaitingWork.Add(guid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 停止任务
        /// </summary>
        public virtual Work StopWork(string guid)
        {
            // Removes the guid from both lists and from WorkDict, calls Stop on the work, and
            // returns it, or null if it was not in WorkDict. DoResult is not called, so no result
            // is reported.
            Work removeWork = null;
            if (!string.IsNullOrEmpty(guid))
            {
                lock (RunningWork)
                {
                    RunningWork.Remove(guid);
                }
                lock (WaitingWork)
                {
                    WaitingWork.Remove(guid);
                }
                if (WorkDict.ContainsKey(guid))
                {
                    removeWork = WorkDict[guid];
                    lock (WorkDict)
                    {
                        WorkDict.Remove(guid);
                    }
                    removeWork.Stop();
                }
            }
            return removeWork;
        }
        
        /// <summary>
        /// 完成任务
        /// </summary>
        public void CompleteWork(string guid)
        {
            lock (RunningWork)
            {
                RunningWork.Remove(guid);
            }
            lock (WaitingWork)
            {
                WaitingWork.Remove(guid);
            }
            // DoResult runs only for works still in WorkDict, so a work removed by StopWork is
            // never reported, even if it completes later.
            if (WorkDict.ContainsKey(guid))
            {
                Work work = WorkDict[guid];
                lock (WorkDict)
                {
                    WorkDict.Remove(guid);
                }
                DoResult(work);
            }
        }

        /// <summary>
        /// 任务出结果
        /// </summary>
        protected virtual void DoResult(Work work)
        {
            
        }

        /// <summary>
        /// 释放
        /// </summary>
        public virtual void Release()
        {
            if (_startQueueTask != null)
            {
                _startQueueTask.Stop();
                _startQueueTask = null;
            }
            // Copies are iterated because StopWork removes items from these same lists.
            List<string> runWorkList = new List<string>(RunningWork);
            runWorkList.ForEach((guid) => StopWork(guid));
            List<string> waitWorkList = new List<string>(WaitingWork);
            waitWorkList.ForEach((guid) => StopWork(guid));
            lock (WorkDict)
            {
                WorkDict.Clear();
            }
        }
    }
}
