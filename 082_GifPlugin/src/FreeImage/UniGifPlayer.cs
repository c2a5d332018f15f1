/*
 * Schedules playback of several GIFs with coroutine Tasks and limits how many run at once. AddGif
 * builds a UniGif, starts its first load with frame handling sent to the main thread through Loom,
 * registers it in UniGifManager and calls Play. Play queues the gif and starts PlayTask if that is
 * not running. PlayTask creates one GifLoop task per queued gif and records it in _gifTaskDic;
 * when _totalTaskNum goes over MaxTaskCount, the newest task is paused and parked in _gifSlaveSet.
 * Each finished GifLoop raises _runningTaskNum, and once that reaches MaxTaskCount, SlaveLoop
 * unpauses up to MaxTaskCount parked tasks. RemoveGif stops a gif's tasks, and the player resets
 * once the manager is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ND3DPPTCommon;
using System.Collections;
using UnityEngine.UI;

/**
 * gif 播放器，管理gif播放
 * */
namespace GifPlugin.FreeImage
{
    public class UniGifPlayer
    {
        /**
         * Queue
         * */
        private Queue<UniGif> _playerQueue = new Queue<UniGif>();

        /// <summary>
        /// The single coroutine that drains _playerQueue. Play creates a new one when this is null
        /// or has stopped running.
        /// </summary>
        private Task _playerTask = null;

        /// <summary>
        /// Runs SlaveLoop; a new one starts only when none is running.
        /// </summary>
        private Task _slaveTask = null;

        /// <summary>
        /// Holds only the most recently created GifLoop task. RemoveGif stops it only when it
        /// belongs to the removed id.
        /// </summary>
        private Task plyTask;

        /**
         * Queue
         * */
        private List<KeyValuePair<string, Task>> _gifTaskDic = new List<KeyValuePair<string, Task>>();

        /**
         * Queue
         * */
        private List<KeyValuePair<string, Task>> _gifSlaveSet = new List<KeyValuePair<string, Task>>();

        /**
         * 最大gif控件数
         * */
        public int MaxTaskCount = 3;

        /// <summary>
        /// The total task number.
        /// </summary>
        private int _totalTaskNum = 0;

        /// <summary>
        /// The running task number.
        /// </summary>
        private int _runningTaskNum = 0;

        private static UniGifPlayer _instance;

        public static UniGifPlayer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UniGifPlayer();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Release this instance.
        /// </summary>
        public void Release()
        {
            // Resets the counters and clears the task lists, which only drops the GifLoop and
            // parked tasks from tracking. Of all the tasks, only _playerTask is actually stopped.
            _totalTaskNum = 0;
            _runningTaskNum = 0;

            if (_gifSlaveSet != null)
            {
                _gifSlaveSet.Clear();
            }

            if (_gifTaskDic != null)
            {
                _gifTaskDic.Clear();
            }

            if (_playerTask != null)
            {
                _playerTask.Stop();
            }
            _playerTask = null;

            if (_playerQueue != null) {
                _playerQueue.Clear();
            }
        }

        /// <summary>
        /// Adds the gif.
        /// </summary>
        /// <returns>The gif.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="gifName">Gif name.</param>
        /// <param name="gifPath">Gif path.</param>
        /// <param name="bLoop">If set to <c>true</c> b loop.</param>
        /// <param name="bAutoPlay">If set to <c>true</c> b auto play.</param>
        /// <param name="compress">If set to <c>true</c> compress.</param>
        /// <param name="compl">Compl.</param>
        /// <param name="rawImg">Raw image.</param>
        /// <param name="meshRenderer">Mesh renderer.</param>
        /// <param name="bFirstFrame">If set to <c>true</c> b first frame.</param>
        /// <param name="frameCallback">Frame callback.</param>
        /// <param name="completeCallback">Complete callback.</param>
        public UniGif AddGif(string id, string gifName, string gifPath, bool bLoop, bool bAutoPlay, 
                             bool compress, string cachePath, UniGifComponent compl, RawImage rawImg = null, 
                             MeshRenderer meshRenderer = null, bool bFirstFrame = false, Action<int, UniGifFrame> frameCallback = null, 
                             Action<int, UniGifFrame> completeCallback = null, Action<string> errorCallback = null )
        {
            UniGif uGif = new UniGif();
            uGif.GifPath = gifPath;
            uGif.GifName = gifName;
            uGif.bLoop = bLoop;
            uGif.bAutoPlay = bAutoPlay;

            uGif.GifRenderer.RImage = rawImg;
            uGif.GifRenderer.MRenderer = meshRenderer;

            uGif.UniGifCompl = compl;

            // Init runs before LoadGif because the load and the callbacks below are keyed by this
            // id.
            uGif.Init(id, cachePath,compress);


            // Frame handling is posted through Loom.QueueOnMainThread so the frame-set update and
            // rendering happen on Unity's main thread. The gif is looked up by info, so a frame
            // for an id that is no longer registered is neither stored nor rendered, but
            // frameCallback still receives it.
            uGif.LoadGif(id, true, (int c, string info,  UniGifFrame frame)=>
            {
                Loom.QueueOnMainThread(()=>{
                    UniGif gif = UniGifManager.Instance.GetGif(info);
                    if (frame != null && gif != null)
                    {
                        gif.GifFrameSet.Add(frame);
                        byte[] data = gif.GetCacheData(1);
                        gif.RenderGifFrame(data, frame.Width, frame.Height);
                    }
                    
                    if (frameCallback != null)
                    {
                        frameCallback(c, frame);
                    }
                });
            }, (c, info, frame) =>
            {
                // Runs directly in the loader's callback and is not posted through Loom.
                if (completeCallback != null)
                {
                    completeCallback(c, frame);
                }

            }, errorCallback);

            //如果自动播放，播放
            if (_playerQueue != null && bAutoPlay && !bFirstFrame)
            {
                // Play below also enqueues, but its Contains check stops the gif from being queued
                // twice.
                _playerQueue.Enqueue(uGif);
            }
            //gif队列
            UniGifManager.Instance.AddGif(id, uGif);
            // Right after the Add the count is at least 1, so Play runs for every gif, whether or
            // not auto-play is set.
            if (UniGifManager.Instance.GetGifNum() < 1)
            {

            }else {
                Play(uGif);
            }
            return uGif;
        }

        /**
         * 移除gif控件
         * */
        public void RemoveGif(string id )
        {
            // Decrements on every call, even for an id that has no task.
            _totalTaskNum--;

            // Both _gifTaskDic and the parked tasks in _gifSlaveSet are searched.
            var ivk = _gifTaskDic.Find(t => t.Key.Equals(id));
            // List.Find returns a default pair with a null Value when nothing matches, so these
            // checks skip ids that are not present.
            if (ivk.Value != null)
            {
                ivk.Value.Stop();
                _gifTaskDic.Remove(ivk);
            }
            var ivk2 = _gifSlaveSet.Find(t => t.Key.Equals(id));
            if (ivk2.Value != null)
            {
                ivk2.Value.Stop();
                _gifSlaveSet.Remove(ivk2);
            }
            //GifManager 
            UniGifManager.Instance.RemoveGif(id, ()=>{
                //播放控件退出
                Release();
            });
            // Runs after the manager callback, which may already have called Release on the
            // player.
            if (plyTask !=  null && (plyTask == ivk.Value || plyTask == ivk2.Value)) {
                plyTask.Stop();
            }
        }

        /**
         * 控件gif
         * */
        public void ResumeGif(UniGif gif)
        {
            // ResumeGif always adds one and PauseGif always subtracts one, so _totalTaskNum counts
            // resume and pause calls as well as tasks.
            _totalTaskNum++;

            if (gif != null)
            {
                gif.Resume();
                var t = _gifTaskDic.Find(e => e.Key.Equals(gif.ID));
                // Only tasks still in _gifTaskDic are unpaused here; tasks parked in _gifSlaveSet
                // stay paused until SlaveLoop reaches them.
                if (t.Value != null && t.Value.Paused)
                {
                    t.Value.Unpause();
                }
            }
        }

        /**
         * 暂停gif
         * @params: gif gif控件
         * */
        public void PauseGif(UniGif gif)
        {
            _totalTaskNum--;

            if (gif != null)
            {
                gif.Pause();
            }
        }

        /**
         * 播放
         * */
        public void Play(UniGif gif) {
            // The Contains check keeps a gif from being queued twice.
            if (_playerQueue != null && !_playerQueue.Contains(gif))
            {
                _playerQueue.Enqueue(gif);
            }
            // A running PlayTask loops until the queue is empty, so it also picks up a gif queued
            // while it runs.
            if (_playerTask == null || (_playerTask != null && !_playerTask.Running))
            {
                _playerTask = Task.CreateTask(PlayTask(), true);
            }
        }

        IEnumerator PlayTask() {
            while (_playerQueue != null && _playerQueue.Count > 0)
            {
                // One gif is taken per frame because of the yield at the end of the loop.
                UniGif uGif = _playerQueue.Dequeue();
                if (_gifTaskDic != null)
                {
                    // plyTask is overwritten on every pass and ends up holding the task for the
                    // last gif dequeued.
                    plyTask = Task.CreateTask(GifLoop(uGif, (code, id)=>{
                        //播放超过最大任务数，恢复从头开始执行的播放
                        if (_runningTaskNum >= MaxTaskCount)
                        {
                            if (_slaveTask == null || (_slaveTask != null && !_slaveTask.Running))
                            {
                                _slaveTask = Task.CreateTask(SlaveLoop(), true);
                            }

                            _runningTaskNum = 0;
                        }
                    }), true);
                    _gifTaskDic.Add(new KeyValuePair<string, Task>(uGif.ID, plyTask));
                    _totalTaskNum++;

                    //unity相应逻辑设置，超过最大任务数，start play
                    if (_totalTaskNum > MaxTaskCount)
                    {
                        // Example with MaxTaskCount 3: the fourth gif raises _totalTaskNum to 4,
                        // so the task just added at the last index is paused, parked and removed,
                        // and the count returns to 3. The newest task is the one parked.
                        int lastIndex = _gifTaskDic.Count - 1;
                        var oldTask = _gifTaskDic[lastIndex];
                        if (oldTask.Value != null)
                        {
                            // The pause is applied both to the Task and to the UniGif itself.
                            oldTask.Value.Pause();
                        }

                        UniGif uniGif = UniGifManager.Instance.GetGif(_gifTaskDic[lastIndex].Key);
                        if (uniGif != null)
                        {
                            //暂停控件
                            uniGif.Pause();

                        }
                        if (_gifSlaveSet != null)
                        {
                            _gifSlaveSet.Add(oldTask);
                        }
                        _gifTaskDic.RemoveAt(lastIndex);
                        _totalTaskNum--;
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Slaves the loop.
        /// </summary>
        /// <returns>The loop.</returns>
        IEnumerator SlaveLoop() {
            Debug.Log("## Uni Output ## module:GifPlugin cls:UniGifPlayer func:SlaveLoop info: Start Slave Loop ");
            Debug.Log("## Uni Output ## module:GifPlugin cls:UniGifPlayer func:SlaveLoop info: current Main Task Num " + _totalTaskNum);

            // Used only for the log line below.
            int slaveNum = _gifSlaveSet.Count;

            Debug.Log("## Uni Output ## module:GifPlugin cls:UniGifPlayer func:SlaveLoop info: slave Task Num " + slaveNum);

            int slaveTaskNum = 0;
            // Resumes at most MaxTaskCount parked tasks per run, oldest first, by always taking
            // index 0.
            while (_gifSlaveSet.Count > 0 && slaveTaskNum < MaxTaskCount)
            {
                var t = _gifSlaveSet[0];
                //start play
                if (t.Value != null) {
                    t.Value.Unpause();
                }

                UniGif gif = UniGifManager.Instance.GetGif(t.Key);

                Debug.Log(" ## Uni Output ## module:GifPlugin cls:UniGifPlayer func:SlaveLoop info: Resume slave Task ID " + (gif != null ? gif.GifName : t.Key));

                if (gif != null) {
                    //resume play

                    gif.Resume();
                }
                if (_gifSlaveSet != null)
                {
                    _gifSlaveSet.RemoveAt(0);
                }
                slaveTaskNum++;
                // Two frames pass between resumes, so parked gifs restart one at a time.
                yield return null;
                yield return null;
            }
            Debug.Log("## Uni Output ## module: GifPlugin cls:UniGifPlayer func:SlaveLoop info: all slave done !! ");
        }

        /// <summary>
        /// Loop the specified gif.
        /// </summary>
        /// <param name="uGif">Gif.</param>
        /// <param name="callback">Callback.</param>
        IEnumerator GifLoop(UniGif uGif, Action<int, string> callback = null) {
            if (uGif == null){yield break;}

            // Waits until the first load has delivered at least one frame.
            while (uGif.GifFrameSet.Count <= 0)
            {
                yield return null;
            }

            // The second load, with false, only appends frames on the main thread. It has no
            // completion or error callback.
            uGif.LoadGif(uGif.ID, false, (state, info, f)=>{
                Loom.QueueOnMainThread(()=>{
                    if (uGif.GifFrameSet != null && f!=null)
                    {
                        uGif.GifFrameSet.Add(f);
                    }
                });
            }, null, null);
            if (uGif.bAutoPlay)
            {
                Debug.Log(" ## Uni Output ##  module: Gif Plugin  cls:UniGifPlayer func:GifLoop info: gif play " + uGif.ID);
                uGif.Play(uGif.ID);
            }

            // Loops while TotalCount is at least the number of collected frames, or while none are
            // collected. With TotalCount 10, it keeps looping up to 10 frames and exits at 11.
            while (uGif.TotalCount >= uGif.GifFrameSet.Count || uGif.GifFrameSet.Count == 0)
            {
                // Each frame, the task's pause state is brought in line with bPausedFlag.
                if (uGif.bPausedFlag)
                {
                    if (_gifTaskDic != null)
                    {
                        var t = _gifTaskDic.Find(e=>e.Key.Equals(uGif.ID));
                        if (t.Value != null)
                        {
                            if (!t.Value.Paused)
                            {
                                t.Value.Pause();
                                Debug.Log("## Uni Output ## component: GifPlugin cls:UniGifPlayer func:GifLoop info: pause gif " + t.Key);
                            }

                        }
                        t = new KeyValuePair<string, Task>();
                    }
                }
                else
                {
                    if (_gifTaskDic != null)
                    {
                        var t = _gifTaskDic.Find(e=>e.Key.Equals(uGif.ID));
                        if (t.Value != null)
                        {
                            if (t.Value.Paused)
                            {
                                t.Value.Unpause();
                                Debug.Log("## Uni Output ## component: GifPlugin cls:UniGifPlayer func:GifLoop info: unpause gif " + t.Key);
                            }

                        }
                        t = new KeyValuePair<string, Task>();
                    }
                }
                yield return null;
            }

            // On exit the gif's task is stopped and removed, and if it is still registered its
            // slot is freed in _totalTaskNum.
            if (_gifTaskDic != null)
            {
                // Find gives a default pair when the id is gone. The Contains check means that
                // when RemoveGif has already removed the task, _totalTaskNum is not lowered a
                // second time.
                var task = _gifTaskDic.Find(t=>t.Key.Equals(uGif.ID));
                if (task.Value != null)
                {
                    Debug.Log(" ## Uni Output ##  module: Gif Plugin  cls:UniGifPlayer func:Loop info: stop gif task !!! " + task.Key);
                    task.Value.Stop();
                }
                if (_gifTaskDic.Contains(task))
                {
                    _gifTaskDic.Remove(task);
                    _totalTaskNum--;
                }
                task = new KeyValuePair<string, Task>();
            }

            // Counted for every loop that finishes, whether or not its task was still registered.
            _runningTaskNum++;

            if (callback != null)
            {
                callback(1, uGif.ID);
            }
            Debug.Log(" ## Uni Output ##  module: Gif Plugin  cls:UniGifPlayer func:Loop info: gif play done  " + uGif.ID);
        }
    }
}
