/*
 * Caches GameObjects built for a buildParam so that later requests for the same buildParam can
 * clone one instead of loading again. ActorPool maps each buildParam to an ActorRef. The ActorRef
 * records the first GameObject's transform and component type names and keeps a list of live
 * references. GetActor clones the first reference, resets the clone's transform and strips any
 * components not in the recorded list. ActorCreator.CreateActor loads a standalone scene node and
 * hands back its GameObject after removing its SceneNodeTagComponent.
 */
namespace SceneMgr
{
    using ICSharpCode.SharpZipLib.Zip;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Logger = SceneMgr.Logger;

    internal class ActorPool
    {
        private static volatile ActorPool instance = null;
        private static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking creates the pool once; later reads skip the lock.
        /// </summary>
        public static ActorPool Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ActorPool();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Keyed by buildParam; each ActorRef tracks the template and every clone produced for that
        /// key.
        /// </summary>
        Dictionary<string, ActorRef> dicActorRef = new Dictionary<string, ActorRef>();

        private ActorPool()
        {
        }

        #region interface
        public GameObject GetActor(string buildParam)
        {
            if (ContainActorRef(buildParam))
            {
                // Each hit clones the template and adds the clone to the ref list. A null clone
                // drops the whole entry and falls through to null, so the caller must build the
                // actor anew.
                GameObject go = dicActorRef[buildParam].GetRefGameOjbect();
                if (go == null)
                {
                    dicActorRef.Remove(buildParam);
                }
                else
                {
                    return go;
                }

            }
            return null;
        }

        public bool ContainActorRef(string key)
        {
            // A null key answers false here, since Dictionary.ContainsKey throws on null.
            if (key == null) { return false; }
            return dicActorRef.ContainsKey(key);
        }

        public void ReduceActorRef(string buildParam,GameObject go)
        {
            if (buildParam != null)
            {
                if (dicActorRef.ContainsKey(buildParam))
                {
                    // The returned count is the number of references left. For example, an
                    // original plus one clone drops to 0 after both are removed, and then the
                    // entry and its recorded properties are discarded.
                    int count =  dicActorRef[buildParam].RemoveRefGameObject(go);
                    if(count <= 0)
                    {
                        dicActorRef.Remove(buildParam);
                    }

                }
            }

        }

        public void IncreaseActorRef(string buildParam,GameObject go)
        {
            // Only the first GameObject per key is registered. Later calls with the same key do
            // nothing, so only clones made by GetRefGameOjbect join the list.
            if (!dicActorRef.ContainsKey(buildParam))
            {
                ActorRef actorRef = new ActorRef(go);
                dicActorRef.Add(buildParam, actorRef);
            }
            else return;
        }

        #endregion
    }

    internal class ActorRef
    {
        #region 数据结构
        /// <summary>
        /// Snapshot of the template taken once, in the constructor, and reused for every clone.
        /// </summary>
        struct OriginalProperty
        {
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;
            public List<string> ComponentsName;
        }
        #endregion

        #region data
        /// <summary>
        /// Element 0 is the template for every clone; clones are appended after it.
        /// </summary>
        private List<GameObject> refGameOjbectRef = new List<GameObject>();
        private OriginalProperty originalProperty;

        #endregion

        //构造方法
        public ActorRef(GameObject go)
        {
            // Properties are read from go before it is stored, so go must be non-null here.
            SetProPertyData(go);
            AddRefGameObject(go);
        }

        //接口部分
        #region interface 
        public GameObject GetRefGameOjbect()
        {
            GameObject tmp = RecoverAndCreateGameObject();

            AddRefGameObject(tmp);

            return tmp;

        }

        //减少对单个Go的引用
        public int RemoveRefGameObject(GameObject go)
        {
            if (go != null)
            {
                if (refGameOjbectRef.Contains(go))
                {
                    refGameOjbectRef.Remove(go);
                }
            }
            // Returns the current count even when go was not in the list.
            return refGameOjbectRef.Count;
        }

        //增加对单个Go的引用
        int AddRefGameObject(GameObject go)
        {
            if (go != null)
            {
                refGameOjbectRef.Add(go);
            }

            return refGameOjbectRef.Count;
        }
        #endregion

        #region private

        void SetProPertyData(GameObject go)
        {
            // World position and rotation are recorded, but only local scale; a clone gets the
            // same mix back.
            originalProperty.Position = go.transform.position;
            originalProperty.Rotation = go.transform.rotation;
            originalProperty.Scale = go.transform.localScale;

            originalProperty.ComponentsName = new List<string>();//初始化
            // Records full type names, such as "UnityEngine.Transform", one entry per component.
            for (int i = 0; i < go.GetComponents<Component>().Length; i++)
            {//将gameObject上的所有组件名记录下来
                string tmp = go.GetComponents<Component>()[i].GetType().ToString();
                originalProperty.ComponentsName.Add(tmp);
            }
        }

        GameObject RecoverAndCreateGameObject()
        {
            if (refGameOjbectRef.Count > 0)
            {
                // Always clones element 0. If that entry compares equal to null, which Unity's
                // equality does for destroyed objects, no clone is made.
                GameObject refGo = refGameOjbectRef[0];
                if (refGo == null) { return null; }
                GameObject tmp = GameObject.Instantiate(refGo);
                //重置（变换，）数据：

                tmp.transform.position = originalProperty.Position;//位置
                tmp.transform.rotation = originalProperty.Rotation;//旋转
                tmp.transform.localScale = originalProperty.Scale;//缩放
                   //移除其他组件
                RemoveOtherComponents(tmp);
                return tmp;

            }
            else { SceneMgr.Logger.Log("The RefGameObject is null"); return null; }
        }

        /// <summary>
        /// 移除多余的组件
        /// 拷贝了之后
        /// </summary>
        /// <param name="go"></param>
        void RemoveOtherComponents(GameObject go)
        {
            // Components are collected first and destroyed after the scan, because destroying them
            // inside the loop would change the array that i indexes.
            List<Component> tmp = new List<Component>();//可能多余的组件

            for (int i = 0; i < go.GetComponents<Component>().Length; i++)
            {//将模板go上的所有组件名记录下来，

                string name = go.GetComponents<Component>()[i].GetType().ToString();
                // Matching is by type name only, so every component whose type appears in the
                // template list is kept, whatever the count.
                if (!originalProperty.ComponentsName.Contains(name))
                {//复制出来的go上多出来的组件，需要移除(该组件名不包含在数据模板上的组件名列表中)
                    tmp.Add(go.GetComponents<Component>()[i]);
                }
            }

            foreach (var dele in tmp)
            {//移除这部分组件（多出来的组件一定不会包含在故事数据表单中）
                // DestroyImmediate removes the components at once, so the caller receives a clone
                // that already has the stripped component set.
                UnityEngine.Object.DestroyImmediate(dele);
            }
        }
        #endregion

    }

    /// <summary>
    /// 数据表单ID和ActorRef的对应值（实例）
    /// 数据管理对象，负责管理数据和数据表单的，
    /// </summary>
    public static class ActorCreator
    {
        /// <summary> 达人资源下载功能 </summary>
        /// <param name="buildParam"></param>
        /// <param name="type"> 该达人类型 </param> 
        public static void DownloadAsset(string buildParam, SceneNodeType type, DownloadAssetFinished downloadFinished = null
            , DownloadAssetProgressUpdated progressUpdated = null)
        {
                       
        } 



        /// <summary> 创建该类型达人 </summary>
        /// <param name="buildParam"> 达人加载信息 </param> 
        /// <param name="type"> 该达人类型 </param> 
        /// <param name="actorCreated"> 当达人的模型加载完毕时，触发为本对象赋值，赋值给SceneNode </param> 
        public static void CreateActor(string buildParam, SceneNodeType type, ActorCreated actorCreated, ActorCreateProgress progressUpdated)
        {
            // A null or empty buildParam reports (null, false) at once, without creating a node.
            if (!string.IsNullOrEmpty(buildParam))
            {
                // The node comes straight from SceneNodeFactory and is loaded with
                // LoadMode.Default without being added to a scene.
                SceneNode scenenNode = SceneNodeFactory.CreateSceneNode(type);
                scenenNode.Load(buildParam,  LoadMode.Default, (SceneNode self, bool isSuccess) =>
                {              
                    //发通知
                    if (self.RealObject != null)
                    {
                        // Clearing the tag's reference and destroying the tag means FindHostScene
                        // would throw for this GameObject, since it is no longer treated as a
                        // scene node. Destroy takes effect at the end of the frame.
                        self.RealObject.GetComponent<SceneNodeTagComponent>().SceneNode = null;
                        UnityEngine.Object.Destroy(self.RealObject.GetComponent<SceneNodeTagComponent>());
                    }
                    actorCreated?.Invoke(self.RealObject,isSuccess);
                }, (SceneNode self) => 
                {
                    // Forwards the node's Progress value on each progress update; a null
                    // progressUpdated is skipped.
                    progressUpdated?.Invoke(self.Progress);
                }, null);
            }
            else actorCreated?.Invoke(null, false);
        }

    }
}
