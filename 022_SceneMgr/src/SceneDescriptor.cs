/*
 * Acts as the SceneNodeDescriptor of a scene's root node and adds scene-wide queries plus events
 * covering every node in the tree. It subscribes to the root node's create and delete events; when
 * a node is created it hooks that node's load, unload, progress, mount and remove events to
 * private relays, and when a node is deleted it unhooks the same set. Each relay turns SceneNode
 * arguments into pooled SceneNodeDescriptors keyed by hash code and invokes the matching public
 * event if anyone subscribed. Queries re-resolve the underlying node from the inherited sceneNode
 * field through SceneUtil.GetSceneNode on every call. UpdateSceneNode moves the two root
 * subscriptions when the wrapped node is replaced.
 */
using System;
using System.Collections.Generic;

namespace SceneMgr
{
    /// <summary>
    /// 查询和操作当前场景的API,Root是当前场景的根节点，它是一个SceneNodeDescriptor描述符
    /// </summary>
    public class SceneDescriptor : SceneNodeDescriptor
    {
        //子节点相关事件回调
        private SceneNodeCreateEvent SceneNodeCreateHandler; //场景节点创建时的事件
        /// <summary>
        /// Invoked with only the deleted node's Guid, just before SceneNodeBeginDeleteHandler, both
        /// inside OnDeleteSceneNode.
        /// </summary>
        private SceneNodeDeleteEvent SceneNodeDeleteHandler; //场景节点销毁时的事件
        /// <summary>
        /// Receives the pooled descriptor of the node being deleted.
        /// </summary>
        private SceneNodeBeginDeleteEvent SceneNodeBeginDeleteHandler; //场景节点开始销毁前的回调
        private SceneNodeLoadSaveEvent SceneNodeLoadFinishedHandler;   //场景节点加载完成
        private SceneNodeUnloadEvent SceneNodeUnloadHandler;            //场景节点卸载后的事件
        private SceneNodeProgressEvent SceneNodeProgressUpdatedHandler; //场景节点加载进度更新时的事件
        private ChildEvent ChildMountedHandler; //某个节点被Mount调用的回调
        private ChildEvent ChildRemovedHandler; //某个节点被Remove时的回调

        /// <summary>
        /// 场景节点创建时调用的事件
        /// </summary>
        public event SceneNodeCreateEvent SceneNodeCreateEvent
        {
            add{SceneNodeCreateHandler += value;}
            remove{SceneNodeCreateHandler -= value;}
        }

        /// <summary>
        /// 场景节点销毁完成前调用的事件
        /// </summary>
        [Obsolete("此事件已更新为SceneNodeBeginDeleteEvent，触发时机为删除前", false)]
        public event SceneNodeDeleteEvent SceneNodeDeleteEvent
        {
            add { SceneNodeDeleteHandler += value; }
            remove { SceneNodeDeleteHandler -= value; }
        }

        /// <summary>
        /// 场景节点即将销毁时调用的事件
        /// </summary>
        public event SceneNodeBeginDeleteEvent SceneNodeBeginDeleteEvent
        {
            add { SceneNodeBeginDeleteHandler += value; }
            remove { SceneNodeBeginDeleteHandler -= value; }
        }

        /// <summary>
        /// 场景节点卸载完毕后调用的事件
        /// </summary>
        public event SceneNodeUnloadEvent SceneNodeUnloadEvent
        {
            add { SceneNodeUnloadHandler += value; }
            remove { SceneNodeUnloadHandler -= value; }
        }

        public event SceneNodeLoadSaveEvent SceneNodeLoadFinishedEvent
        {
            add { SceneNodeLoadFinishedHandler += value; }
            remove { SceneNodeLoadFinishedHandler -= value; }
        }

        /// <summary>
        /// 场景节点加载中回调的事件
        /// </summary>
        public event SceneNodeProgressEvent SceneNodeProgressUpdatedEvent
        {
            add { SceneNodeProgressUpdatedHandler += value; }
            remove { SceneNodeProgressUpdatedHandler -= value; }
        }

        /// <summary>
        /// 场景节点被Mount调用的事件
        /// </summary>
        public event ChildEvent ChildMountedEvent
        {
            add { ChildMountedHandler += value; }
            remove { ChildMountedHandler -= value; }
        }

        /// <summary>
        /// 场景节点被Remove调用的事件
        /// </summary>
        public event ChildEvent ChildRemovedEvent
        {
            add { ChildRemovedHandler += value; }
            remove { ChildRemovedHandler -= value; }
        }

        /// <summary>
        /// 直接单独子节点
        /// </summary>
        public List<SceneNodeDescriptor> SceneNodes
        {
            get
            {
                // A new list is built on every read; when the root cannot be resolved it is empty,
                // not null.
                List<SceneNodeDescriptor> list = new List<SceneNodeDescriptor>();
                SceneNode node = SceneUtil.GetSceneNode(sceneNode);
                if (node!=null)
                {
                    // The resolved node is assumed to be a RootNode; any other type makes the
                    // as-cast null and the Count read throws.
                    List<SceneNode> sceneNodes = (node as RootNode).SceneNodes;
                    for (int i = 0; i < sceneNodes.Count; i++)
                    {
                        list.Add(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNodes[i].GetHashCode()));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// 获得场景附加信息的迭代器,key是用户自定义的键
        /// </summary>
        public Dictionary<string, string> Infos
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(sceneNode);
                if (node!=null)
                {
                    // Unlike SceneNodes and GetInfo, this returns null rather than an empty value
                    // when the root cannot be resolved.
                    return (node as RootNode).GetInfos();
                }
                return null;
            }
        }

        /// <summary>
        /// 得到场景的Info信息
        /// </summary>
        /// <param name="key">字段</param>
        public string GetInfo(string key)
        {
            SceneNode node = SceneUtil.GetSceneNode(sceneNode);
            if (node!=null)
            {
                return (node as RootNode).GetInfo(key);
            }
            // An unresolved root yields an empty string, the same value a caller may get for a
            // missing key, so the two cases cannot be told apart here.
            return "";
        }

        /// <summary>
        /// 根据要查找的guid查询内存中场景节点
        /// </summary>
        /// <param name="guid">节点的guid</param>
        public SceneNodeDescriptor GetSceneNode(string guid)
        {
            SceneNode node = SceneUtil.GetSceneNode(sceneNode);
            if (node != null)
            {
                // Both an unknown guid and a non-RootNode root give null; only an unresolved root
                // logs a warning.
                SceneNode target = (node as RootNode)?.GetSceneNode(guid);
                if (target != null)
                {
                    return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(target.GetHashCode());
                }
                return null;
            }
            else
            {
                Logger.LogWarning("Can't Found SceneNode");
                return null;
            }
        }

        /// <summary>
        /// 根据树形节点的类型来查找树形节点集合
        /// </summary>
        /// <param name="type">节点的类型</param>
        public List<SceneNodeDescriptor> GetSceneNodeByType(SceneNodeType type)
        {
            SceneNode node = SceneUtil.GetSceneNode(sceneNode);
            // Always returns a list, empty when the root cannot be resolved or nothing matches.
            List<SceneNodeDescriptor> resultListTemp = new List<SceneNodeDescriptor>();
            if (node!=null)
            {
                List<SceneNode> resultList =  (node as RootNode).GetSceneNodeByType(type);
                for (int i = 0; i < resultList.Count; i++)
                {
                    resultListTemp.Add(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(resultList[i].GetHashCode()));
                }
            }
            return resultListTemp;
        }

        /// <summary>
        /// 得到依赖资源，如果为递归，查询的是根节点下的所有子节点，非递归就只是Link3DP下的子节点
        /// </summary>
        /// <returns></returns>
        public List<string> GetDependResourceIDs(bool isRecursive = false)
        {
            List<string> idList = new List<string>();
            RootNode node = SceneUtil.GetSceneNode(sceneNode) as RootNode;
            // With isRecursive true only the root's direct SceneNodes are read; with false the
            // queue below walks breadth-first into every nested Link3DP node. Ids are unique and
            // kept in first-seen order.
            if (isRecursive)//递归获取id
            {
                foreach (var child in node.SceneNodes)
                {
                    if (node != null && (!idList.Contains(child.BuildParam)))
                    {
                        idList.Add(child.BuildParam);
                    }                
                }
            }
            else////非递归的获取方式,先变成队列，在广度优先遍历
            {
                //拿到root下的节点
                Queue<SceneNode> sceneNodeQue = new Queue<SceneNode>();
                foreach (var child in node.SceneNodes)
                {
                    sceneNodeQue.Enqueue(child);
                }

                // Example: root children A (Link3DP, holding B with BuildParam "x") and C with
                // BuildParam "x". The queue yields A, then C, adding A's param and "x"; B is
                // dequeued last and skipped because "x" is already listed.
                while (sceneNodeQue.Count > 0)
                {
                    SceneNode tempSceneNode = sceneNodeQue.Dequeue();
                    //取ID
                    if (tempSceneNode != null && (!idList.Contains(tempSceneNode.BuildParam)))
                    {
                        idList.Add(tempSceneNode.BuildParam);
                    }
                    //判断是不是Link3DP类型，是的话，就要取下一层的子节点
                    if (tempSceneNode.Type == SceneNodeType.Link3DP)
                    {
                        // Link3DP nodes are treated as RootNode, the same type the scene root is
                        // created as.
                        foreach (var child in (tempSceneNode as RootNode).SceneNodes)
                        {
                            sceneNodeQue.Enqueue(child);
                        }
                    }
                }
            }
            return idList;
        }



        /// <summary>
        /// 通过一个根节点的引用初始化SceneDescriptor
        /// </summary>
        /// <param name="sceneNode">场景的根节点</param>
        internal SceneDescriptor(RootNode sceneNode): base(sceneNode)
        {
            // IsScene marks this descriptor as the scene root; a null root only logs a warning in
            // BindRootNodeEvents and leaves no subscriptions.
            IsScene = true;
            BindRootNodeEvents(sceneNode);
        }

        internal override void UpdateSceneNode(SceneNode sceneNode)
        {
            // Captured before the base call so the comparison below sees the node that was held
            // beforehand.
            RootNode oldNode = SceneUtil.GetSceneNode(this.sceneNode) as RootNode;
            base.UpdateSceneNode(sceneNode);

            RootNode newNode = sceneNode as RootNode;
            // Casting both sides to object forces a reference comparison, bypassing any ==
            // overload on the node types; the same node keeps its existing subscriptions.
            if ((object)oldNode != (object)sceneNode)
            {
                //sceneNode发生改变的情况下，要取消之前注册的节点相关事件，并重新绑定
                RemoveRootNodeEvents(oldNode);
                BindRootNodeEvents(newNode);
            }
        }

        /// <summary>
        /// 绑定场景节点事件
        /// </summary>
        /// <param name="sceneNode">场景树型节点</param>
        void OnCreateSceneNode(SceneNode sceneNode)
        {
            // 新建节点的事件绑定
            sceneNode.InternalLoadFinished += OnSceneNodeLoadFinished;
            // Every created node gets these five subscriptions; OnDeleteSceneNode must remove
            // exactly the same set, or the deleted node keeps references to this descriptor.
            sceneNode.InternalUnloadEvent += OnSceneNodeUnload;
            sceneNode.ProgressUpdated += OnSceneNodeProgressUpdated;
            sceneNode.ChildMountedEvent += OnSceneNodeChildMounted;
            sceneNode.ChildRemovedEvent += OnSceneNodeChildRemoved;

            // The create event fires after the relays are attached, so a subscriber that
            // immediately loads the node already gets load events.
            if (SceneNodeCreateHandler != null)
            {
                SceneNodeCreateHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
            }
        }

        /// <summary>
        /// 取消场景节点事件绑定
        /// </summary>
        void OnDeleteSceneNode(SceneNode sceneNode)
        {
            // 删除节点的事件回收
            sceneNode.InternalLoadFinished -= OnSceneNodeLoadFinished;
            sceneNode.InternalUnloadEvent -= OnSceneNodeUnload;
            sceneNode.ProgressUpdated -= OnSceneNodeProgressUpdated;
            sceneNode.ChildMountedEvent -= OnSceneNodeChildMounted;
            sceneNode.ChildRemovedEvent -= OnSceneNodeChildRemoved;

            // The obsolete guid-only event fires before the begin-delete event; both run after the
            // node's relays are removed.
            if (SceneNodeDeleteHandler != null)
            {
                SceneNodeDeleteHandler(sceneNode.Guid);
            }
            
            if (SceneNodeBeginDeleteHandler != null)
            {
                SceneNodeBeginDeleteHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
            }
        }

        void OnSceneNodeLoadFinished(SceneNode sceneNode, bool isSuccess)
        {
            if (SceneNodeLoadFinishedHandler != null)
            {
                // A node's load result is relayed with its pooled descriptor; nothing happens
                // without a subscriber.
                SceneNodeLoadFinishedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()), isSuccess);
            }
        }

        /// <summary>
        /// 场景节点卸载回调转换
        /// </summary>
        void OnSceneNodeUnload(SceneNode sceneNode)
        {
            if (SceneNodeUnloadHandler != null)
            {
                SceneNodeUnloadHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
            }
        }

        /// <summary>
        /// 场景节点加载中回调转换
        /// </summary>
        void OnSceneNodeProgressUpdated(SceneNode sceneNode)
        {
            if (SceneNodeProgressUpdatedHandler != null)
            {
                SceneNodeProgressUpdatedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
            }
        }

        /// <summary>
        /// 子物体被Mount时回调
        /// </summary>
        void OnSceneNodeChildMounted(SceneNode parent, SceneNode child)
        {
            if (ChildMountedHandler != null)
            {
                // Parent and child are each converted to their pooled descriptor before the event
                // is invoked.
                ChildMountedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(parent.GetHashCode()), SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(child.GetHashCode()));
            }
        }

        /// <summary>
        /// 子物体被移除时回调
        /// </summary>
        void OnSceneNodeChildRemoved(SceneNode parent, SceneNode child)
        {
            if (ChildRemovedHandler != null)
            {
                ChildRemovedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(parent.GetHashCode()), SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(child.GetHashCode()));
            }
        }

        void RemoveRootNodeEvents(RootNode rootNode)
        {
            // A null root is tolerated because the previous node may no longer resolve when
            // UpdateSceneNode runs.
            if (rootNode != null)
            {
                rootNode.SceneNodeCreateEvent -= OnCreateSceneNode;
                rootNode.SceneNodeDeleteEvent -= OnDeleteSceneNode;
            }
        }

        void BindRootNodeEvents(RootNode rootNode)
        {
            if (rootNode == null)
            {
                Logger.LogWarning(string.Format("Root Node of SceneDescriptor :{0} is null!", Guid));
                return;
            }

            // Only create and delete are bound on the root itself; per-node events are attached as
            // each node is created.
            rootNode.SceneNodeCreateEvent += OnCreateSceneNode; //创建节点的事件
            rootNode.SceneNodeDeleteEvent += OnDeleteSceneNode; //删除节点的事件
        }
    }
}
