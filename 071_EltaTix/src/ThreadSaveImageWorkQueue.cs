/*
 * Saves textures as JPG files on background threads and merges requests for the same path.
 * CreateWork queues one ThreadSaveImageWork per path. While that work is still waiting, later
 * requests add their callbacks and replace its texture. Once the work finishes, DoResult calls
 * every callback gathered for the path.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using SylaTec;

namespace EltaTix
{
    public class ThreadSaveImageWork : Work
    {
        public string Path;
        public Texture2D Tex;

        Thread _thread;
        Texture2D _tempTexture;
        byte[] _bytes;
        public override void Do()
        {
            base.Do();
            // Pixels are copied into a new ARGB32 texture and encoded on the calling thread. Only
            // the file write runs on the new thread.
            _tempTexture = new Texture2D(Tex.width, Tex.height, TextureFormat.ARGB32, false);
            Color[] colors = Tex.GetPixels();
            _tempTexture.SetPixels(colors);
            _bytes = _tempTexture.EncodeToJPG();
            _thread = new Thread(SaveImage);
            _thread.Start();
        }

        private void SaveImage()
        {            
            File.WriteAllBytes(Path, _bytes);
            // Complete runs on the background thread, after the bytes are written.
            Complete();
        }
    }

    public class ThreadSaveImageWorkQueue : WorkQueue
    {
        protected readonly Dictionary<string, List<Action<string>>>
            WaitActionDict = new Dictionary<string, List<Action<string>>>();

        public void CreateWork(string path, Texture2D tex, Action<string> callback)
        {
            if (!WaitActionDict.ContainsKey(path))
            {
                WaitActionDict.Add(path, new List<Action<string>> {callback});
                ThreadSaveImageWork work = new ThreadSaveImageWork()
                {
                    Path = path,
                    Tex = tex
                };
                AddWork(work);
            }
            else
            {
                // A repeat request for a path that is not in WaitingWork is ignored, callback
                // included. While the work is still waiting, the newest texture replaces the old
                // one, because Do reads Tex only when it starts.
                if (WaitingWork.Contains(path))
                {
                    WaitActionDict[path].Add(callback);
                    ThreadSaveImageWork threadWork = WorkDict[path] as ThreadSaveImageWork;
                    if (threadWork != null)
                    {
                        threadWork.Tex = tex;
                    }
                }
            }
        }

        protected override void DoResult(Work work)
        {
            base.DoResult(work);
            if (work is ThreadSaveImageWork saveImageWork)
            {
                if (WaitActionDict.ContainsKey(saveImageWork.Path))
                {
                    var actions = WaitActionDict[saveImageWork.Path];
                    // The entry is removed before the callbacks run, so a new request for this
                    // path made from a callback queues a new save.
                    WaitActionDict.Remove(saveImageWork.Path);
                    actions?.ForEach(callback =>
                    {
                        try
                        {
                            if (callback != null && (callback.Target != null || callback.Method.IsStatic))
                            {
                                callback(saveImageWork.Path);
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
