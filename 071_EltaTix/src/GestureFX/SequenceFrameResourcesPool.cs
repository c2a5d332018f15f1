/*
 * Shares loaded image bytes between users by path, each user being an integer id. AddReference
 * adds a pool entry the first time a path is seen; on non-Windows it also starts a WWW load that
 * fills the bytes later, while on Windows GetPoolTexture reads the file on its first request.
 * RemoveReference drops an id from every entry and evicts entries that are left without ids. Until
 * a non-Windows load finishes, GetPoolTexture returns null for that path.
 */
using Newtonsoft.Json.Linq;
using ND3DPPTCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GestureFX
{
    /// <summary>
    /// 序列帧图片资源池
    /// </summary>
    internal class SequenceFrameResourcesPool
    {
        /// <summary>
        /// One pooled path; referenceId lists the ids using it and bytes stays null until loaded.
        /// </summary>
        private class PoolInfo
        {
            public List<int> referenceId;
            public string path;
            public byte[] bytes;
        }

        /// <summary>
        /// Static, so every caller in the process shares one pool.
        /// </summary>
        private static List<PoolInfo> _pools = new List<PoolInfo>();

        public static void AddReference(string[] paths, int id)
        {

            // A null array or null and empty paths are skipped without error.
            if (paths == null)
            {
                return;
            }
            for (int i = 0; i < paths.Length; i++)
            {
                if(string.IsNullOrEmpty(paths[i]))
                {
                    continue;
                }
                // A path gets at most one entry, because a new entry is created only when none
                // matches.
                var poolInfos = from x in _pools where x.path == paths[i] select x;
                if (poolInfos.Count() == 0)
                {
                    PoolInfo p = new PoolInfo() { referenceId = new List<int>() { id }, path = paths[i] };
                    _pools.Add(p);
                    //Windows 平台直接通过文件流获取
                    if (!GestureInteractive.IsWindows)
                    {
                        // The entry is already pooled before its bytes arrive, so reads during the
                        // load get null.
                        ND3DPPTCommon.Task.CreateTask(WWWLoadTexture(p));
                    }
                }
                else 
                {
                    foreach (var poolInfo in poolInfos)
                    {
                        // An id is listed once per entry even if it is added again.
                        if (!poolInfo.referenceId.Contains(id))
                        {
                            poolInfo.referenceId.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: pools P0{1} and P1{1,2}; removing 1 evicts P0 and leaves P1 with {2}.
        /// </summary>
        public static void RemoveReference(int id)
        {
            var poolInfos = from x in _pools where x.referenceId.Contains(id) select x;
            foreach (var poolInfo in poolInfos)
            {
                poolInfo.referenceId.Remove(id);
            }
            // The loop runs backwards so RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = _pools.Count - 1; i >= 0; i--)
            {
                if (_pools[i].referenceId.Count == 0)
                {
                    _pools.RemoveAt(i);
                }
            }
        }

        public static byte[] GetPoolTexture(string path)
        {
            var poolInfos = from pool in _pools where pool.path == path select pool;
            // Only a single match returns data; an unknown path returns null.
            if (poolInfos.Count() == 1)
            {
                var poolInfo = poolInfos.ElementAt(0);
                // On Windows the file is read on first request and cached; if the read fails,
                // bytes stays null and the next call tries again.
                if (poolInfo.bytes == null && GestureInteractive.IsWindows)
                {
                    try
                    {
                        poolInfo.bytes = File.ReadAllBytes(path);
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError(path + e);
                    }
                }
                return poolInfo.bytes;
            }
            return null;
        }

        //非Windows平台读取方式 
        static IEnumerator WWWLoadTexture(PoolInfo poolInfo)
        {
            // Waits for the request; on error bytes stays null and only the error is logged.
            WWW www = new WWW(poolInfo.path);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                poolInfo.bytes = www.bytes;
            }
            else
            {
                UnityEngine.Debug.LogError("WWW Error: " + www.error);
            }
        }
    }
}
