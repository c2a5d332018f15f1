using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CustomTypeInterface;

namespace SceneMgr
{
    /// <summary>
    /// the implatation of SceneNode basic parent and child methods
    /// </summary>
    internal abstract partial class SceneNode
    {
        private float progress = 0f;

        /// <summary>
        /// Gets or sets the progress
        /// </summary>
        public float Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                // Every assignment raises progress listeners, even when the value is unchanged.
                FireProgressUpdatedEvent();
            }
        }


        private bool isDeletedLater = false;

        protected bool isSuccess = false;


        /// <summary>
        /// Gets or sets a value indicating whether this instance is loading.
        /// </summary>
        public bool IsLoading;


        /// <summary>
        /// Gets or sets the load mode.
        /// </summary>
        public LoadMode mode;


        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return isSuccess;
            }

            set
            {
                isSuccess = value;
                // On failure only the object name changes and progress is left as it was; on
                // success progress goes to 1.
                if (!isSuccess)
                {
                    RealObject.name = Type.ToString() + " Failed";
                }
                else
                {
                    Progress = 1f;
                }
                Logger.Log(String.Format("SCENENODE:Type:{0}, Successed:{1}, Progress:{2}", Type, isSuccess, Progress));

                // The finished event is delayed to the end of the frame, so listeners run after
                // the rest of this frame's setup. This needs SceneManager.GO to carry a tag
                // component.
                SceneManager.GO.GetComponent<SceneNodeTagComponent>().StartCoroutine(FireLoadFinishedEventNextFram());
            }
        }

        /// <summary>
        /// initialize the sceneNode
        /// </summary>
        /// <param name="buildParam"></param>
        /// <param name="loadFinished"></param>
        /// <param name="progressUpdated"></param>
        public void Load(string buildParam, LoadMode mode, InternalLoadSaveEvent loadFinished = null, InternalProgressEvent progressUpdated = null,object data = null)
        {
            IsLoading = true;
            isSuccess = false;
            this.buildParam = buildParam;
            this.mode = mode;
            LoadFinishedCallback = loadFinished;
            ProgressUpdatedCallback = progressUpdated;
            // Model nodes first try the actor pool. A cache hit finishes right away and skips
            // ProtectedLoad.
            if (Type == SceneNodeType.Model)
            {
                GameObject cachObj = ActorPool.Instance.GetActor(this.buildParam);
                if (cachObj == null)
                {
                    ProtectedLoad(data);
                    return;
                }
                else
                {
                   RealObject = cachObj;
                    IsLoading = false;
                    Progress = 1f;
                    IsSuccess = true;
                    return;
                }
            }
            else
            {
                ProtectedLoad(data);
            }
        }

        private System.Collections.IEnumerator FireLoadFinishedEventNextFram()
        {
            yield return new WaitForEndOfFrame();
            FireLoadFinishedEvent();
        }

        /// <summary>
        /// the sceneNode belong to rootSceneNode
        /// </summary>
        public RootNode RootSceneNode
        {
            get
            {
                // The root is held by a weak reference, so it returns null once the root has been
                // collected, and Parent and Children then come back empty.
                return rootSceenNode != null && rootSceenNode.Target != null ? rootSceenNode.Target as RootNode : null;
            }
            set
            {
                rootSceenNode = new WeakReference(value);
            }
        }

        /// <summary>
        /// get the sceneNode parent
        /// </summary>
        public SceneNode Parent
        {
            get
            {
                if (this.RootSceneNode == null)
                    return null;
                return RootSceneNode.GetSceneNode(parentID);
            }

    
        }

        /// <summary>
        /// get the sceneNode child guid list
        /// </summary>
        public List<string> ChildGuids
        {
            get
            {
                // Returns a copy, so callers cannot change the link list.
                return new List<string>(childrenIDs);
            }
        }

        /// <summary>
        /// current sceneNode all child
        /// </summary>
        public virtual List<SceneNode> Children
        {
            get
            {
                
                List<SceneNode> ret = new List<SceneNode>();   
                if (this.RootSceneNode != null)
                {
                    RootNode parent = this.RootSceneNode;
                    foreach (string id in childrenIDs)
                    {
                        // IDs of nodes that the root no longer holds are skipped.
                        if (parent.IsContainSceneNode(id))
                            ret.Add(RootSceneNode.GetSceneNode(id));
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// get current child and child depended resourceID
        /// </summary>
        /// <returns></returns>
        internal List<string> GetAllChildDependResourceIDs()
        {
            // Union removes duplicates. Children of a child that has no dependency list are not
            // visited.
            List<string> ret = new List<string>();
            if (this.buildParam != null)
            {
                ret.Add(this.buildParam);
            }
            foreach (SceneNode child in this.Children)
            {
                if (child.GetDependResourceIDs() != null)
                {
                    ret = ret.Union(child.GetDependResourceIDs()).ToList();
                    if(child.childrenIDs.Count > 0)
                    {
                        ret = ret.Union(child.GetAllChildDependResourceIDs()).ToList();
                    }
                }
            }
            return ret;
        }

        internal void ClearChilds()
        {
            childrenIDs.Clear();
        }

        #region relation management

        /// <summary>
        /// Sets the parents.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="worldPositionStays">if set to <c>true</c> [world position stays].</param>
        /// <param name="setGameObjectHierarchy">if set to <c>true</c> [set game object hierarchy].</param>
        public void SetParent(GameObject parent, bool worldPositionStays = true, bool setGameObjectHierarchy = true)
        {
            //remove preParent relation
            SceneNode preParent = Parent;
            // The old link is removed before the new one, so a node is never listed under two
            // parents.
            if (preParent != null)
            {
                preParent.RemoveChild(this);
            }

            //recurelay makes new parent-child relation
            if (parent != null)
            {
                // The parent GameObject must belong to a scene node, otherwise parentNode is null
                // and this throws.
                SceneNode parentNode = SceneUtil.FindSceneNode(parent);               
                this.parentID = parentNode.Guid;
                if (this.RealObject.transform.parent != parent.transform && setGameObjectHierarchy)
                {
                    this.RealObject.transform.SetParent(parent.transform, worldPositionStays);
                }
                parentNode.AddChild(this);
            }
            else
            {
                // Detaching clears the transform parent and parentID.
                this.parentID = null;
                this.RealObject.transform.SetParent(null);
            }
        }
        /// <summary>
        ///  add the child
        /// </summary>
        /// <param name="child"></param>
        protected void AddChild(SceneNode child)
        {
            childrenIDs.Add(child.Guid);
            if (ChildMountedHandler != null)
            {
                ChildMountedHandler(this, child);
            }
        }
        /// <summary>
        ///  remove child
        /// </summary>
        /// <param name="child"></param>
        protected void RemoveChild(SceneNode child)
        {
            childrenIDs.Remove(child.Guid);
            if (ChildRemovedHandler != null)
            {
                ChildRemovedHandler(this, child);
            }
        }
        #endregion


        #region internal event define
        private event InternalLoadSaveEvent LoadFinishedHandler;

        /// <summary>
        /// Occurs when [Load finished].
        /// </summary>
        public event InternalLoadSaveEvent LoadFinished
        {
            add => LoadFinishedHandler += value;
            remove => LoadFinishedHandler -= value;
        }

        private event InternalProgressEvent ProgressUpdatedHandler;
        /// <summary>
        /// Occurs when [loading progress updated].
        /// </summary>
        public event InternalProgressEvent ProgressUpdated
        {
            add => ProgressUpdatedHandler += value;
            remove => ProgressUpdatedHandler -= value;
        }


        private event InternalChildEvent ChildMountedHandler;
        /// <summary>
        /// Occurs when [child mounted].
        /// </summary>
        public event InternalChildEvent ChildMountedEvent
        {
            add => ChildMountedHandler += value;
            remove => ChildMountedHandler -= value;
        }

        private event InternalChildEvent ChildRemovedHandler;
        /// <summary>
        /// Occurs when [child removed].
        /// </summary>
        public event InternalChildEvent ChildRemovedEvent
        {
            add => ChildRemovedHandler += value;
            remove => ChildRemovedHandler -= value;
        }

        private event InternalLoadSaveEvent InternalLoadFinishedHandler;

        /// <summary>
        /// Occurs when [internal load finished].
        /// </summary>
        public event InternalLoadSaveEvent InternalLoadFinished
        {
            add => InternalLoadFinishedHandler += value;
            remove => InternalLoadFinishedHandler -= value;
        }

        private event InternalUnloadEvent InternalUnloadHandler;
      public  event InternalUnloadEvent InternalUnloadEvent
        {
            add => InternalUnloadHandler += value;
            remove => InternalUnloadHandler -= value;
        }

      #endregion
    }
}
