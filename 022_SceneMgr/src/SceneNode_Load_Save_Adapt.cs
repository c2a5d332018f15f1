/*
 * Carries state from a scene node's previous GameObject onto its replacement and raises the node's
 * load and progress events. When RealObject is replaced, the three Inherit methods copy the
 * transform, sibling slot, RectTransform layout, active flag, child parenting, name and Lua binder
 * before the old object is destroyed. IsSuccess schedules FireLoadFinishedEvent for the end of the
 * frame. That method notifies the one-shot callbacks and the subscribed events, then drops the
 * callbacks. Progress changes go through FireProgressUpdatedEvent.
 */
using System;
using UnityEngine;
using CustomTypeInterface;
using ActionSystemShell;

namespace SceneMgr
{
    /// <summary>
    /// the Load/Save process adapt logic
    /// here task multi-platform adapted works:
    /// </summary>

    internal abstract partial class SceneNode 
    {
        #region  internal

        /// <summary>
        /// Inherits the basical components.
        /// </summary>
        /// <param name="obj">The object.</param>
        internal void InheritBasicalComponents(GameObject obj)
        {
            
            //tranform hierachy
            if (obj.transform != null && realObject.transform != null)
            {
                // World position and rotation are copied. lossyScale is written as localScale,
                // which gives the old world scale when the new object has no parent yet; the
                // SetParent below keeps world values.
                RealObject.transform.position = obj.transform.position;
                RealObject.transform.rotation = obj.transform.rotation;
                RealObject.transform.localScale = obj.transform.lossyScale;
            }
            Transform parent = obj.transform.parent;
            if(parent != null)
            {            
                // The index is read before reparenting and then reapplied, so the new object takes
                // the old one's slot. The old object is pushed one step later until it is
                // destroyed.
                int index = obj.transform.GetSiblingIndex();
                realObject.transform.SetParent(parent, true);
                realObject.transform.SetSiblingIndex(index);
            }

            RectTransform orginRecTransform = obj.GetComponent<RectTransform>();
            RectTransform curRectTransform = realObject.GetComponent<RectTransform>();
            // A RectTransform is added only when the source has one; otherwise the new object's
            // layout is left as it is.
            if(orginRecTransform!=null && curRectTransform == null)
            {
                curRectTransform = realObject.AddComponent<RectTransform>();
            }
            if (orginRecTransform != null && curRectTransform != null)
            {
                curRectTransform.position = orginRecTransform.position;
                curRectTransform.rotation = orginRecTransform.rotation;
                curRectTransform.localScale = orginRecTransform.localScale;
                // Anchors, pivot and size are copied, but anchoredPosition is not copied directly;
                // it follows from the world position set above.
                curRectTransform.anchorMax = orginRecTransform.anchorMax;
                curRectTransform.anchorMin = orginRecTransform.anchorMin;
                curRectTransform.pivot = orginRecTransform.pivot;
                curRectTransform.sizeDelta = orginRecTransform.sizeDelta;
            }
            //activated
            realObject.SetActive(obj.activeSelf);
        }


        /// <summary>
        /// Inherits the children.
        /// </summary>
        /// <param name="obj">The object.</param>
        internal void InheritChildren(GameObject obj)
        {
            // Children already registered with this node move under the new object. SetParent's
            // default keeps their world positions.
            foreach (SceneNode child in Children)
            {
                child.realObject.transform.SetParent(realObject.transform);
            }
            // Names starting with LOADINGPREFIX are the placeholder names given by the
            // constructor, so only a real name carries over.
            if (!obj.name.StartsWith(LOADINGPREFIX))
            {
                realObject.name = obj.name;
            }
        }    

        /// <summary>
        /// inherit lua component
        /// </summary>
        /// <param name="obj"></param>
        internal void InheritLuaComponent(GameObject obj)
        {
            //agent
            if (obj.GetComponent<AgentScriptBinder>() != null)
            {
                // Any binder already on the new object is destroyed first, so the script that is
                // bound comes from the old object.
                if (RealObject.GetComponent<AgentScriptBinder>() != null)
                {
                    GameObject.Destroy(realObject.GetComponent<AgentScriptBinder>());
                    AgentScriptBinder.AddBinder(RealObject, obj.GetComponent<AgentScriptBinder>().luaScript);
                }
                else
                {
                    AgentScriptBinder.AddBinder(RealObject, obj.GetComponent<AgentScriptBinder>().luaScript);
                }
                // Property data is applied after the binder is added, on either path.
                propertyData.ACProperty.SetAllProertyData();
            }
            else if (!String.IsNullOrEmpty(luaScript))
            {
                // When the old object has no binder, the luaScript field supplies the script; with
                // neither, nothing is bound.
                AgentScriptBinder.AddBinder(RealObject, luaScript);
                propertyData.ACProperty.SetAllProertyData();
            }
        }

        #endregion


        /// <summary>
        /// Gets or sets the load finished callback.
        /// </summary>
        /// <value>
        /// The load finished callback.
        /// </value>
        protected InternalLoadSaveEvent LoadFinishedCallback;

        /// <summary>
        /// Gets or sets the progress updated callback.
        /// </summary>
        /// <value>
        /// The progress updated callback.
        /// </value>
        protected InternalProgressEvent ProgressUpdatedCallback;

        /// <summary>
        /// the real instantiate GameObject
        /// </summary>
        private GameObject realObject;


        #region private method
        private void FireLoadFinishedEvent()
        {
            // Destroy sets isDeletedLater for a node that is still loading. That node gets no
            // events here; its object is destroyed instead, and IsLoading stays true.
            if (isDeletedLater)
            {
                if (realObject != null)
                {
                    realObject.GetComponent<SceneNodeTagComponent>().DestroySafely();
                }
                return;
            }

            IsLoading = false;
            if (LoadFinishedCallback != null)
            {
                // Order: the callback given to Load, then public subscribers, then internal
                // subscribers, each passed isSuccess.
                LoadFinishedCallback(this, isSuccess);
            }
            if (LoadFinishedHandler != null)
            {
                LoadFinishedHandler(this, isSuccess);
            }
            if (InternalLoadFinishedHandler != null)
                InternalLoadFinishedHandler(this, isSuccess);

            // Callbacks from Load are one-shot, while subscribed events stay for later loads.
            LoadFinishedCallback = null;
            ProgressUpdatedCallback = null;
        }

        private void FireProgressUpdatedEvent()
        {
            if (isDeletedLater)
            {
                return;
            }
            // Progress is not reported while the root is in Memory mode. With no root, ?. yields
            // null, which is not Memory, so events still fire.
            if (RootSceneNode?.mode != LoadMode.Memory)
            {
                if (ProgressUpdatedCallback != null)
                {
                    ProgressUpdatedCallback(this);
                }
                if (ProgressUpdatedHandler != null)
                {
                    ProgressUpdatedHandler(this);
                }
            }
        }
        #endregion



    }
}
