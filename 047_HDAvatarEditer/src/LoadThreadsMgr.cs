/*
 * Reads morph asset-bundle files into memory on at most five background threads. Init copies the
 * given infos, deals them round-robin to LoadThread workers and starts one thread for each worker.
 * Each worker reads its files one at a time into its single bytes and info slot, using threadLock
 * as a handshake. It sets the lock to 1 while reading and 2 once a result is ready, then waits for
 * other code to reset it to 0 before reading the next file. A worker sets loadFinished after it
 * has gone through its whole list.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;
using System.IO;

namespace HDAvatarEditer
{
    public class LoadThreadsMgr
    {
        private const int maxThreadNum = 5;
        private List<Thread> threads = new List<Thread>();
        private List<LoadThread> loadThreads = new List<LoadThread>();
        private List<ThreadInfo_Morph> infos = new List<ThreadInfo_Morph>();
        public bool finishLoading = false;
        public void Init(ref List<ThreadInfo_Morph> initInfos, ThreadCallFunc func)
        {
            if (initInfos != null)
            {
                foreach (var info in initInfos)
                {
                    infos.Add(info);
                }
            }

            finishLoading = false;
            // Example: with 12 infos, 5 threads start and info i goes to thread i % 5, so thread 0
            // gets 0, 5 and 10. With 3 infos, 3 threads start with one each. With none, no thread
            // starts.
            int threadNum = Mathf.Min(maxThreadNum, initInfos.Count);
            for (int t = 0; t < threadNum; ++t)
            {
                LoadThread thread = new LoadThread();
                for (int i = 0; i < initInfos.Count; ++i)
                {
                    if (i % threadNum == t)
                    {
                        ThreadInfo_Morph sinfo = infos[i];
                        thread.AddInfo(ref sinfo);
                    }
                }
                loadThreads.Add(thread);
                Thread oThread = new Thread(new ThreadStart(thread.LoadThreadProc));
                threads.Add(oThread);
                // Background threads do not keep the process alive on exit.
                oThread.IsBackground = true;
                oThread.Start();
            }

            finishFunc = func;
        }
        public ThreadCallFunc finishFunc;
    }


    //unity3d 不支持线程ab.LoadFromFile
    //文件的加载 尽量采用异步方式
    public class LoadThread
    {
        public List<ThreadInfo_Morph> infos = new List<ThreadInfo_Morph>();
        public ThreadInfo_Morph info;
        public byte[] bytes = null;
        public bool loadFinished = false;
        public int threadLock = 0;

        public void AddInfo(ref ThreadInfo_Morph initInfo)
        {
            infos.Add(initInfo);
        }

        public void LoadThreadProc()
        {
            foreach(var item in infos)
            {
                // Missing files are logged and skipped and produce no result in the bytes slot.
                if (!File.Exists(item.loadPath))
                {
                    Debug.Log("Morph AssetBundle is not exists:" + item.loadPath);
                    continue;
                }
      
                // bytes and info hold only one result, so a result left at state 2 must be taken
                // and the lock set back to 0 before this worker reads the next file over it.
                while (threadLock != 0) 
                    Thread.Sleep(1);
                Interlocked.Exchange(ref threadLock, 1);
                FileStream fs = new FileStream(item.loadPath, FileMode.Open);
                BinaryReader reader = new BinaryReader(fs);
                bytes = reader.ReadBytes((int)fs.Length);
                info = item;
                reader.Close();
                fs.Close();
                reader = null;
                fs = null;
                Interlocked.Exchange(ref threadLock, 2);
            }
        
            // The last file's result may still be waiting at state 2 when this flag turns true.
            loadFinished = true;
        }
    }
}
