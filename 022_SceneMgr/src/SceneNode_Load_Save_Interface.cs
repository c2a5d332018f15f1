using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneMgr
{
    /// <summary>
    /// the sceneNode adpat methods private part
    /// </summary>
    internal abstract partial class SceneNode
    {
        private static readonly string LOADINGPREFIX = "Loading...";

        /// <summary>
        /// the weak right to belong to rootSceenNode
        /// </summary>
        private WeakReference rootSceenNode;


        public virtual CustomTypeInterface.IHierarchy HierarchyRoot { get { return null; } }
    }


    internal abstract partial class SceneNode
    {
        /// <summary>
        /// Gets the depenedend resource IDs.
        /// </summary>
        /// <returns></returns>
        public abstract List<string> GetDependResourceIDs();


        /// <summary>
        /// act the different type process
        /// </summary>
        /// <param name="data"></param>
        protected abstract void ProtectedLoad(object data = null);

        /// <summary>
        /// Reloads only after an Unload, or when the mode is not Default; a node already in Default
        /// mode is left alone.
        /// </summary>
        public virtual void Load() { 
            if (mode != LoadMode.Default)
            {
                 this.mode = LoadMode.Default;
                 ProtectedLoad(null);
            }
        }

            /// <summary>
            /// uninitialize the scenenode common
            /// </summary>
        public virtual void Unload()
        {
            // Unloading swaps in an empty object; the RealObject setter carries children,
            // transform and Lua binding onto it.
            if(mode!=LoadMode.Memory)
            {
                this.mode = LoadMode.Memory;
                RealObject = new GameObject();
            }
            if(InternalUnloadHandler!=null)
            {
                InternalUnloadHandler(this);
            }
        }
        /// <summary>
        /// the scene node common destroy block
        /// </summary>
        public virtual void Destroy()
        {
            // A load still running finishes in FireLoadFinishedEvent, which then only destroys the
            // object.
            if (this.IsLoading)
            {
                isDeletedLater = true;
            }
            // Children are destroyed before this node is removed from the root, while Children can
            // still be found through the root.
            foreach (SceneNode child in Children)
            {
                child.Destroy();
            }
            RootSceneNode?.RemoveSceneNode(this);//root node adapted
            if (realObject != null)
            {
                // Detaching also removes this node from its parent's child list.
                SetParent(null);
                realObject.GetComponent<SceneNodeTagComponent>().DestroySafely();
                realObject = null;
            }
            propertyData = null;
            LoadFinishedHandler = null;
            ProgressUpdatedHandler = null;
            ChildMountedHandler = null;
            ChildRemovedHandler = null;
            InternalLoadFinishedHandler = null;
            InternalUnloadHandler = null;
        }
    }
}
