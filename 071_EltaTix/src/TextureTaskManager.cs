/*
 * Loads images from file paths into pooled textures from TextureManager. AddTextureTask queues a
 * request and starts a worker coroutine if its priority group has none running. A worker dequeues
 * a task every half second and starts AsycLoadTexture2D, which reads the file through WWW, reports
 * progress and hands the filled texture to the task's callback. Initialize must run first: it
 * fills the texture pool and starts unloading unused assets every ten seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Priority_Queue;
using UnityEngine;

namespace EltaTix
{
    public class TextureTaskManager
    {

        public static TextureTaskManager _instance = null;
        public static TextureTaskManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new TextureTaskManager();
                        }
                    }
                }

                return _instance;
            }
        }

        private static object locker = new object();

        public SimplePriorityQueue<TextureTask> TextureQueue = new SimplePriorityQueue<TextureTask>();

        private ND3DPPTCommon.Task _textureTask;
        private ND3DPPTCommon.Task _gcTask;

        /// <summary>
        /// Indices that have been queued but not yet picked up. A load removes its own index at
        /// start, and it stops if that index is requested again while it is downloading.
        /// </summary>
        private List<int> indexCache = new List<int>();

        public int MaxAccount = 1;

        /// <summary>
        /// These stay false while a worker runs for the non-1 group and for priority 1
        /// respectively, and any worker that empties the queue resets both.
        /// </summary>
        private bool bTaskStart = true;
        private bool bPrimeTaskStart = true;

        private TextureTaskManager()
        {

        }

        public void Initialize(int num)
        {
            MaxAccount = num;
            _gcTask = ND3DPPTCommon.Task.CreateTask(GCTask());

            // Fills 30 textures under each of keys 3 and 1. LoadImage later resizes them to the
            // decoded image.
            TextureManager.Instance.Init(30, 30, 1, 1, TextureFormat.Alpha8);
        }

        public void Release()
        {
            if (_textureTask != null)
                _textureTask.Stop();

            if (TextureQueue != null && TextureQueue.Count > 0)
                TextureQueue.Clear();

            if (indexCache != null)
                indexCache.Clear();
        }

        public void AddTextureTask(int index, string texPath, int priority, Action<int, string, Texture2D, float> callback, Action<int, float> progressCallback)
        {
            // An index that is already waiting makes this call a no-op.
            if (indexCache != null && !indexCache.Contains(index))
                indexCache.Add(index);
            else
                return;

            TextureTask tt = new TextureTask(index, texPath, callback, progressCallback);
            if (TextureQueue.Contains(tt))
                return;

            TextureQueue.Enqueue(tt, priority);

            // Each priority group has its own flag, so at most one worker starts per group. The
            // task just queued is there for it.
            if (priority == 1)
            {
                if (bPrimeTaskStart)
                {
                    ND3DPPTCommon.Task.CreateTask(DoTextureWork(priority));
                    bPrimeTaskStart = false;
                }
            }
            else
            {
                if (bTaskStart)
                {
                    ND3DPPTCommon.Task.CreateTask(DoTextureWork(priority));
                    bTaskStart = false;
                }
            }
        }

        public IEnumerator GCTask()
        {
            while (TextureQueue != null && !(TextureQueue.Count < 0))
            {
                yield return new WaitForSeconds(10f);
                SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
            }
        }

        public IEnumerator DoTextureWork(int priority = 1)
        {
            // Both workers take from the one shared queue. The priority argument only chooses
            // which pool group the loads write into.
            while (TextureQueue.Count > 0)
            {
                TextureTask task = TextureQueue.Dequeue();
                if (task == null)
                    yield return null;

                task.bStartDownload = true;
                ND3DPPTCommon.Task.CreateTask(AsycLoadTexture2D(task, priority));
                yield return new WaitForSeconds(0.5f);
            }
            bTaskStart = true;
            bPrimeTaskStart = true;
        }

        public IEnumerator AsycLoadTexture2D(TextureTask task, int priority = 1)
        {
            if (!task.bStartDownload)
                yield break;

            if (indexCache != null && indexCache.Contains(task.Index))
                indexCache.Remove(task.Index);

            if (!task.Path.StartsWith("file://"))
            {
                task.Path = "file://" + task.Path;
            }

            WWW www = new WWW(task.Path);
            while (www.isDone == false)
            {
                if (indexCache != null && indexCache.Contains(task.Index))
                    yield break;

                if (task.ProgressCallback != null)
                    task.ProgressCallback(task.Index, www.progress);

                yield return null;
            }

            if (string.IsNullOrEmpty(www.error))
            {
                // Index modulo 30 matches the 30 textures per group. For example, task 47 reuses
                // texture 17, overwriting the image that task 17's callback received.
                Texture2D tex = TextureManager.Instance.GetTexture(task.Index % 30, priority);

				tex.LoadImage(www.bytes);
                // Compresses the decoded image and uploads it with Apply before the callback sees
                // it.
                tex.Compress(true);
                tex.Apply();
                if (task.TaskCallback != null)
                    task.TaskCallback(task.Index, task.Path, tex, www.progress);
                task.bStartDownload = false;
                tex = null;
            }
            else
            {
                Debug.LogError("## Uni Output ## cls:TextureManager func:AsycLoadTexture2D info: error " + www.error);
            }
            www.Dispose();

        }

    }

    /// <summary>
    /// One load request. A worker sets bStartDownload before loading, and a successful load clears
    /// it after the callback.
    /// </summary>
    public class TextureTask
    {
        public int Index;
        public string Path;

        public System.Action<int, float> ProgressCallback;
        public System.Action<int, string, Texture2D, float> TaskCallback;

        public bool bStartDownload = false;

        public TextureTask(int index, string path, System.Action<int, string, Texture2D, float> callback, System.Action<int, float> progressCallback)
        {
            Index = index;
            Path = path;
            TaskCallback = callback;
            ProgressCallback = progressCallback;
        }
    }
}
