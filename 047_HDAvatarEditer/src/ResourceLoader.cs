/*
 * Generic loader that merges concurrent requests and can cache results, while subclasses do the
 * actual fetch in InvokeLoadRequest. Load first searches LoadedResources for the same guid and
 * style at the requested lod or a lower number. On a miss it queues the callback in a
 * LoadingTaskGroup keyed by guid and style, and only a request that needs a new download calls
 * InvokeLoadRequest. When the subclass reports a result, the loader optionally caches it, then
 * removes and invokes the matching queued callbacks, dropping the group once it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HDAvatarEditer
{
    public class ResourceLoader<T>
    {
        /// <summary>
        /// Identifies a load by resource id, style and lod; used both for queued tasks and for
        /// cached entries.
        /// </summary>
        public struct ResourceKey
        {
            public ResId guid;
            public string style;
            public int lod;
        }
        /// <summary>
        /// FinishLoadingDelegate is multicast: further requests for the same key are combined into
        /// it, so one invocation notifies them all.
        /// </summary>
        protected class LoadingTask
        {
            public ResourceKey key;
            public Action<ResId, string, int, T> FinishLoadingDelegate;

        }
        /// <summary>
        /// Holds all pending tasks for one guid and style, with one LoadingTask per distinct lod.
        /// </summary>
        protected class LoadingTaskGroup
        {
            public ResId guid;
            public string style;
            public LinkedList<LoadingTask> lodtasks = new LinkedList<LoadingTask>();
            /// <summary>
            /// Removes and returns the first task whose lod equals lod exactly, or null when none
            /// matches.
            /// </summary>
            public LoadingTask RemoveTask(int lod)
            {
                for (var lt = lodtasks.First; lt != null; lt = lt.Next)
                {
                    if (lt.Value.key.lod == lod)
                    {
                        lodtasks.Remove(lt);
                        return lt.Value;
                    }
                }
                return null;
            }
            /// <summary>
            /// Removes every task whose lod is lod or greater and returns them in ascending lod
            /// order. For example, tasks at lods 3, 0 and 2 with lod 1 return [2, 3] and leave 0
            /// queued.
            /// </summary>
            public LoadingTask[] RemoveMultiTask(int lod)
            {
                List<LoadingTask> Removedtasks = new List<LoadingTask>();
                // The next node is read before removal because LinkedList.Remove detaches the node
                // and clears its Next.
                for (var lt = lodtasks.First; lt != null;)
                {
                    var node = lt;
                    lt = lt.Next;
                    if (node.Value.key.lod >= lod)
                    {
                        Removedtasks.Add(node.Value);
                        lodtasks.Remove(node);
                    }
                }
                Removedtasks.Sort((a, b) =>
            {

                    return  a.key.lod - b.key.lod;
                });
                return Removedtasks.ToArray();
            }
            /// <summary>
            /// Returns true when a task for lodlevel already existed and action was appended to it,
            /// and false when a new task was created.
            /// </summary>
            public bool EnqueueTask(Action<ResId, string, int, T> action, int lodlevel)
            {
                bool isInvoked = false;
                var task = FindTask(lodlevel);
                if (task == null)
                {
                    LoadingTask value = new LoadingTask();
                    value.key.guid = guid;
                    value.key.style = style;
                    value.key.lod = lodlevel;
                    value.FinishLoadingDelegate = action;
                    lodtasks.AddLast(value);
                }
                else
                {
                    isInvoked = true;
                    task.Value.FinishLoadingDelegate += action;
                }

                return isInvoked;
            }
            public LinkedListNode<LoadingTask> FindTask(int lodlevel)
            {
                for (var n = lodtasks.First; n != null; n = n.Next)
                {
                    var key = n.Value.key;
                    if (key.lod == lodlevel) return n;
                }
                return null;
            }
        }

        protected class LoadedResource
        {
            public ResourceKey key;
            public T Resource;
        }

        /// <summary>
        /// Pending loads, searched linearly by guid and style.
        /// </summary>
        protected LinkedList<LoadingTaskGroup> LoadingTaskGroups = new LinkedList<LoadingTaskGroup>();
        /// <summary>
        /// Finished loads, searched linearly and filled only when both isCacheLoadedResource and
        /// the caller's isNeedCache are set.
        /// </summary>
        protected LinkedList<LoadedResource> LoadedResources = new LinkedList<LoadedResource>();

        /// <summary>
        /// 是否缓存已经加载过的资源；
        /// </summary>
        public bool isCacheLoadedResource { get; protected set; }
        /// <summary>
        /// 是否使用多lod下载模式
        /// </summary>
        public bool isUseMultiLodDownloader { get; protected set; }


        #region Load Method
        /// <summary>
        /// In multi-lod mode the download is requested at lodlevel_expected, while the queue and
        /// the cache use lodlevel. The callback may fire synchronously from the cache or later from
        /// InvokeLoadRequest.
        /// </summary>
        public void Load(ResId guid, Action<ResId, string, int, T> onloadfinish, bool isNeedCache = false, string style = "Realism", int lodlevel = 0, int lodlevel_expected = 0)
        {
            int lod_multi = isUseMultiLodDownloader ? lodlevel_expected : lodlevel;
            int lodlevel_src = lodlevel;
            //从 Cache里拿资源
            if (isCacheLoadedResource)
            {
                var Node = FindResource(guid, style, lodlevel_src);
                if (Node != null)
                {
                    onloadfinish(guid, style, lodlevel_src, Node.Value.Resource);
                    return;
                }
            }



            //这个资源是否已经在加载中了 ?
            var task = EnqueueTask(guid, onloadfinish, style, lodlevel_src);
            //只有第一个任务会触发下载资源；therrefore !task
            if (!task)
            {
                // Callbacks are normally taken from the queue, so requests merged in while this
                // load was running are notified too.
                InvokeLoadRequest(guid, style, lod_multi, (guidres, s, l, resource) =>
                {
                    if (isCacheLoadedResource & isNeedCache)
                    {
                        CacheResource(guidres, s, l, resource);
                    }
                    if (isUseMultiLodDownloader)
                    {

                        // For example, with tasks queued at lods 0 and 2 and a result delivered at
                        // lod 1, the lod-2 task finishes with its own lod passed in, while the
                        // lod-0 task stays queued and the group remains.
                        var finishedTasks = RemoveMultiTask(guidres, s, l);

                        foreach (var ftask in finishedTasks)
                        {
                            ftask.FinishLoadingDelegate(guidres, s, ftask.key.lod, resource);
                        }
                    }
                    else
                    {

                        var finishedTask = RemoveTask(guidres, s, l);

                        if (finishedTask != null)
                        {
                            finishedTask.FinishLoadingDelegate(guidres, s, l, resource);
                        }
                        else
                        {
                            // Reached when no queued task matches the delivered lod; this call's
                            // own callback is used instead.
                            onloadfinish(guidres, s, l, resource);
                        }
                    }
                });
            }
        }
        #endregion

        #region Load By names
        /// <summary>
        /// Same flow as Load, but a cache hit also requires the cached object[] to hold one item
        /// per asset name. Only the count of names, not the names themselves, takes part in the
        /// lookup.
        /// </summary>
        public void LoadByAssetNames(ResId guid, List<string> assetNames, Action<ResId, string, int, T> onloadfinish, bool isNeedCache = false, string style = "Realism", int lodlevel = 0, int lodlevel_expected = 0)
        {
            int lod_multi = isUseMultiLodDownloader ? lodlevel_expected : lodlevel;
            //从 Cache里拿资源
            if (isCacheLoadedResource)
            {
                var Node = FindResource(guid, style, lodlevel, assetNames.Count);
                if (Node != null)
                {
                    Debug.LogFormat("用缓存资源 {0}  资源数量 ： {1} ", guid.LocalResName, assetNames.Count);
                    onloadfinish(guid, style, lodlevel, Node.Value.Resource);
                    return;
                }
            }

            //这个资源是否已经在加载中了 ?
            var task = EnqueueTask(guid, onloadfinish, style, lodlevel);
            //只有第一个任务会触发下载资源；therrefore !task
            if (!task)
            {

                InvokeLoadRequestByAssetNames(guid, assetNames, style, lod_multi, (guidres, s, l, resource) =>
                {
                    if (isCacheLoadedResource & isNeedCache)
                    {
                        CacheResource(guidres, s, l, resource);
                    }
                    if (isUseMultiLodDownloader)
                    {

                        var finishedTasks = RemoveMultiTask(guidres, s, l);

                        foreach (var ftask in finishedTasks)
                        {
                            ftask.FinishLoadingDelegate(guidres, s, ftask.key.lod, resource);
                        }
                    }
                    else
                    {

                        var finishedTask = RemoveTask(guidres, s, l);

                        if (finishedTask != null)
                        {
                            finishedTask.FinishLoadingDelegate(guidres, s, l, resource);
                        }
                        else
                        {
                            onloadfinish(guidres, s, l, resource);
                        }
                    }
                });
            }
        }
        #endregion
        /// <summary>
        /// Subclasses start the real load here and must call action with the guid, style, delivered
        /// lod and resource. Queued tasks are only finished from that callback.
        /// </summary>
        public virtual void InvokeLoadRequest(ResId guid, string style, int lod, Action<ResId, string, int, T> action)
        {



        }
        public virtual void InvokeLoadRequestByAssetNames(ResId guid, List<string> assetNames, string style, int lod, Action<ResId, string, int, T> action)
        {
        }

        /// <summary>
        /// Hook for subclasses to free a loaded resource.
        /// </summary>
        public virtual void Release(T Resource)
        {



        }

        #region Load Task
        /// <summary>
        /// A group matches on guid.Equals and on equal style strings.
        /// </summary>
        LinkedListNode<LoadingTaskGroup> FindTaskGroup(ResId guid, string style)
        {
            for (var n = LoadingTaskGroups.First; n != null; n = n.Next)
            {
                var g = n.Value;
                if (g.guid.Equals(guid) && g.style == style) return n;
            }
            return null;
        }
        /// <summary>
        /// A group emptied by the removal is dropped, so the next Load for that guid and style
        /// starts a fresh download.
        /// </summary>
        LoadingTask RemoveTask(ResId guid, string style, int lod)
        {
            var group = FindTaskGroup(guid, style);
            if (group == null) return null;
            LoadingTask RemovedTask = group.Value.RemoveTask(lod);
            if (group.Value.lodtasks.First == null)
            {
                LoadingTaskGroups.Remove(group);
            }
            return RemovedTask;
        }
        LoadingTask[] RemoveMultiTask(ResId guid, string style, int lod)
        {
            var group = FindTaskGroup(guid, style);
            if (group == null) return new LoadingTask[0];
            var RemovedTasks = group.Value.RemoveMultiTask(lod);
            if (group.Value.lodtasks.First == null)
            {
                LoadingTaskGroups.Remove(group);
            }
            return RemovedTasks;
        }



        /// <summary>
        /// Returns true when the caller must not start a download, and a new group always yields
        /// false. In multi-lod mode any existing group yields true, so one in-flight load covers
        /// every lod. Otherwise true comes back only when a task for the same lod is already
        /// queued, so a new lod starts its own download.
        /// </summary>
        bool EnqueueTask(ResId guid, Action<ResId, string, int, T> action, string style, int lodlevel)
        {
            bool isInvoked = true;
            var group = FindTaskGroup(guid, style);
            if (group == null)
            {
                LoadingTaskGroup value = new LoadingTaskGroup();
                value.guid = guid;
                value.style = style;
                group = LoadingTaskGroups.AddLast(value);
                isInvoked = false;
            }
            //多lod同时下载时
            if (isUseMultiLodDownloader)
            {
                //任务都直接添加
                group.Value.EnqueueTask(action, lodlevel);
                return isInvoked;
            }
            else
            {
                bool isExistTask = group.Value.EnqueueTask(action, lodlevel);
                return isInvoked && isExistTask;
            }

        }

        LinkedListNode<LoadingTask> FindTask(ResId guid, string style, int lodlevel)
        {
            var group = FindTaskGroup(guid, style);

            if (group == null) return null;
            var n = group.Value.FindTask(lodlevel);

            return n;
        }

        #endregion

        #region Load Cache

        /// <summary>
        /// The first entry with this guid and style and a higher lod number is overwritten with the
        /// new lod and resource, and then the new entry is appended in every case. For example, a
        /// cached lod-2 entry cached again at lod 0 ends up as two lod-0 entries.
        /// </summary>
        public void CacheResource(ResId guid, string style, int lod, T Resource)
        {
            LoadedResource value = new LoadedResource();
            value.key.guid = guid;
            // key.lod records the lod that was loaded, so only lookups at that lod or coarser match it.
            value.key.lod = lod;
            value.key.style = style;
            value.Resource = Resource;
            var n = LoadedResources.First;
            //同样资源，用低分辨率替换高分辨率
            if (n != null)
            {
                for (; n != null; n = n.Next)
                {
                    if (n.Value.key.guid.Equals(guid) && n.Value.key.style == style && n.Value.key.lod > lod)
                    {
                        n.Value.key.lod = lod;
                        n.Value.Resource = Resource;
                        break;
                    }
                }
                LoadedResources.AddLast(value);
            }
            else
            {
                LoadedResources.AddLast(value);
            }

        }

        /// <summary>
        /// The first entry with Equal guid, ordinally equal style and lod no greater than
        /// LodRespected wins. For example, an entry at lod 1 satisfies 1 or 2 but not 0. On a miss,
        /// completeGuid is a default ResId.
        /// </summary>
        public bool CheckResource(ResId guid, string style, int LodRespected, out ResId completeGuid)
        {
            var n = LoadedResources.First;
            completeGuid = new ResId();
            for (; n != null; n = n.Next)
            {
                if (n.Value.key.guid.Equal(guid)
                    && n.Value.key.style.Equals(style, StringComparison.Ordinal)
                    && n.Value.key.lod <= LodRespected)
                {
                    completeGuid = n.Value.key.guid;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Cache lookup used by Load, with the same lod rule as CheckResource.
        /// </summary>
        LinkedListNode<LoadedResource> FindResource(ResId guid, string style, int LodRespected)
        {
            for (var n = LoadedResources.First; n != null; n = n.Next)
            {
                if (n.Value.key.guid.Equal(guid) && n.Value.key.style == style && n.Value.key.lod <= LodRespected)
                    return n;
            }
            return null;
        }
        /// <summary>
        /// Cache lookup used by LoadByAssetNames, where the resource is an object[] that must hold
        /// exactly resCount items.
        /// </summary>
        LinkedListNode<LoadedResource> FindResource(ResId guid, string style, int LodRespected, int resCount)
        {
            for (var n = LoadedResources.First; n != null; n = n.Next)
            {
                bool isID = n.Value.key.guid.Equal(guid);
                if (isID && n.Value.key.style == style && n.Value.key.lod <= LodRespected)
                {
                    var collection = n.Value.Resource as object[];
                    if (collection.Length == resCount)
                    {
                        return n;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
