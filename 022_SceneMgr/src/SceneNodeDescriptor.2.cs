/*
 * Wraps a SceneNode behind a weak reference so outside code can read its state, walk to its
 * parent, children and owning scene, load or unload it, and read or write its properties without
 * keeping the node alive. Every property resolves the node again through SceneUtil.GetSceneNode,
 * and when the node is gone it returns a fallback: null, an empty string, false, 0, or a Default
 * or Unknown enum value. Related descriptors are not created here; they are fetched from
 * SceneNodeDescriptorPool, keyed by the node's hash code. The constructor and UpdateSceneNode
 * subscribe to the node's load, progress and AC property-change events and raise them again
 * through this class's own events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CustomTypeInterface;
using ResTransfer;
using UnityEngine;

namespace SceneMgr
{
    public class SceneNodeDescriptor
    {
        /// <summary>
        /// The chosen value is passed straight to propertyData. AC is 0, so it carries no flag bit,
        /// and Default has the same value as Factory combined with Custom.
        /// </summary>
        [Flags]
        public enum PropertyType
        {
            AC = 0x0,
            Factory = 0x1,
            Custom = 0x2,
            Default = 0x3,
        }

        /// <summary>
        /// These are the backing delegates for the three public events. Each is null until
        /// something subscribes, which is why every On* forwarder checks it before invoking.
        /// </summary>
        private SceneNodeLoadSaveEvent SceneNodeLoadFinishedHandler;
        private SceneNodeProgressEvent SceneNodeProgressUpdatedHandler;
        private SceneNodePropertyChangedEvent SceneNodePropertyChangedHandler;
        /// <summary>
        /// Held weakly so the descriptor does not keep the node alive. Only BindSceneNodeEvents
        /// sets it, so it stays null if the constructor received a null node, and every accessor
        /// then returns its fallback.
        /// </summary>
        protected WeakReference sceneNode;

        public event SceneNodeLoadSaveEvent LoadFinishedEvent
        {
            add => SceneNodeLoadFinishedHandler += value;
            remove => SceneNodeLoadFinishedHandler -= value;
        }

        public event SceneNodeProgressEvent ProgressUpdatedEvent
        {
            add => SceneNodeProgressUpdatedHandler += value;
            remove => SceneNodeProgressUpdatedHandler -= value;
        }

        public event SceneNodePropertyChangedEvent PropertyChangedEvent
        {
            add => SceneNodePropertyChangedHandler += value;
            remove => SceneNodePropertyChangedHandler -= value;
        }

        /// <summary>
        /// Null once the node is gone. GetHashCode depends on this value.
        /// </summary>
        public string Guid
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.Guid;
                }
                return null;
            }
        }

        /// <summary>
        /// The fallback is an empty string rather than null, unlike Guid.
        /// </summary>
        public string BuildParam
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.BuildParam;
                }
                return "";
            }
        }
        public LoadMode Mode
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.mode;
                }
                return LoadMode.Default;
            }
        }
        public GameObject RealObject
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.RealObject;
                }
                return null;
            }
        }

        public bool IsLoading
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.IsLoading;
                }
                return false;
            }
        }

        public float Progress
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    return node.Progress;
                }
                return 0;
            }
        }
        public SceneNodeType Type
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                    return node.Type;
                return SceneNodeType.Unknown;
            }
        }
        public string RawType
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                    return node.RawType;
                return "";
            }
        }
        public bool IsScene { get; protected set; } = false;
        /// <summary>
        /// A node with no parent, such as a scene's own root, yields null. The root descriptor is
        /// looked up in the pool by the RootSceneNode hash code and cast, so the result is also
        /// null if the pooled entry is not a SceneDescriptor.
        /// </summary>
        public SceneDescriptor SceneRoot
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null && node.Parent != null)
                    return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(node.RootSceneNode.GetHashCode()) as SceneDescriptor;
                return null;
            }
        }
        /// <summary>
        /// Climbs RootSceneNode links until one reports IsSceneRoot, so a node inside a nested 3DP
        /// link resolves to the outermost scene root. It then searches SceneManager's scenes one by
        /// one for the scene with that root and returns null if there is no parent or no match.
        /// </summary>
        public Scene Scene
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null && node.Parent != null)
                {
                    RootNode rootSceneNode = node.RootSceneNode;
                    // This loop relies on the chain of RootSceneNode links ending at a root that
                    // has IsSceneRoot set.
                    while (rootSceneNode.IsSceneRoot == false)
                    {
                        rootSceneNode = rootSceneNode.RootSceneNode;
                    }
                    var scenes = SceneManager.Instance.Scenes;
                    for (int i = 0; i < scenes.Count; ++i)
                    {
                        if (scenes[i].RootSceneNode == rootSceneNode)
                        {
                            Scene go = scenes[i];
                            return go;
                        }
                    }
                }
                return null;
            }
        }

        public SceneNodeDescriptor Parent
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    if (node.Parent != null)
                        return SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(node.Parent.GetHashCode());
                }
                return null;
            }
        }
        /// <summary>
        /// Builds a new list on every call, so editing the list does not change the node. When the
        /// node is gone the result is null rather than empty, and Load and Unload use that to stop
        /// recursing.
        /// </summary>
        public List<SceneNodeDescriptor> Children
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                {
                    var descriptors = new List<SceneNodeDescriptor>();
                    var childs = node.Children;
                    for (int i = 0; i < childs.Count; ++i)
                        descriptors.Add(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(childs[i].GetHashCode()));
                    return descriptors;
                }
                return null;
            }
        }

        public IHierarchy HierarchyRoot
        {
            get
            {
                SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
                if (node != null)
                    return node.HierarchyRoot;
                return null;
            }
        }
        internal SceneNode SceneNode
        {
            get
            {
                return SceneUtil.GetSceneNode(this.sceneNode);
            }
        }
        /// <summary>
        /// Two descriptors are equal when they resolve to the same node object. Two descriptors
        /// whose nodes are both gone also compare equal, because both resolve to null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is SceneNodeDescriptor
                && SceneUtil.GetSceneNode((obj as SceneNodeDescriptor).sceneNode) == SceneUtil.GetSceneNode(this.sceneNode))
                return true;
            return false;
        }

        /// <summary>
        /// Descriptors that Equals treats as equal while their node is alive share that node's
        /// Guid, so they get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        /// <summary>
        /// Saves the whole scene that contains this node, not only this node, by calling SaveAs on
        /// the scene root and passing this node as the last argument. The callback reads Scene
        /// again when the save finishes. With a null resData, or with no owning scene (for example
        /// a node without a parent), the callback runs at once with null and false.
        /// </summary>
        public void SaveAs(ResourceInfoData resData, LoadSaveSceneEvent saveFinished = null)
        {
            Scene scene = Scene;
            if (resData != null && scene != null)
            {
                scene.RootSceneNode.SaveAs(resData, delegate (SceneNode node, bool isSuccess)
                {
                    if(saveFinished != null)
                        saveFinished(Scene, isSuccess);
                }, SceneNode);
            }
            else
            {
                if (saveFinished != null)
                    saveFinished(null, false);
            }


        }

        /// <summary>
        /// Recursion uses the Children property, which is null when the node is gone, so a
        /// recursive call on a dead descriptor skips the children.
        /// </summary>
        public void Load(bool isRecursive = false)
        {
            SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
            if (node != null)
            {
                node.Load();
            }

            if (isRecursive)
            {
                var children = Children;
                for (int i = 0; children != null && i < children.Count; ++i)
                {
                    children[i].Load(isRecursive);
                }
            }
        }
        /// <summary>
        /// Unloads this node before its children, the same order Load uses. The child list comes
        /// from Children, which is read after this node's Unload has run.
        /// </summary>
        public void Unload(bool isRecursive = false)
        {
            SceneNode node = SceneUtil.GetSceneNode(this.sceneNode);
            if (node != null)
            {
                node.Unload(); 
            }
               

            if (isRecursive)
            {
                var children = Children;
                for (int i = 0; children != null && i < children.Count; ++i)
                {
                    children[i].Unload(isRecursive);
                }
            }
        }

        /// <summary>
        /// Unlike the read-only properties, this has no fallback: it throws a
        /// NullReferenceException when the node is gone. The same holds for the other GetProperty
        /// and SetProperty overloads.
        /// </summary>
        public object GetProperty(string propertyName, PropertyType type = PropertyType.Default)
        {
            return SceneUtil.GetSceneNode(this.sceneNode).propertyData.GetProperty(propertyName, type);
        }

        /// <summary>
        /// 读取属性
        /// </summary>
        /// <param name="type">如果为Default时，依次从AC,Factory,Cutsom容器中读取属性。</param>
        public object GetProperty(string className, string propertyName, PropertyType type = PropertyType.AC)
        {
            // The key joins class and property with a dot; for example, className "Light" and
            // propertyName "Color" give "Light.Color". This overload defaults to AC, while the
            // single-name overloads default to Default.
            string key = className + "." + propertyName;
            return SceneUtil.GetSceneNode(this.sceneNode).propertyData.GetProperty(key, type);
        }
        /// <summary>
        /// Returns whatever propertyData.SetProperty reports for the given container choice.
        /// </summary>
        public bool SetProperty(string propertyName, object value, PropertyType type = PropertyType.Default)
        {
            return SceneUtil.GetSceneNode(this.sceneNode).propertyData.SetProperty(propertyName, value, type);
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="type">如果为Default时，依次从AC,Factory,Cutsom容器中写入属性。</param>
        public bool SetProperty(string className, string propertyName, object value, PropertyType type = PropertyType.AC)
        {
            string key = className + "." + propertyName;
            return SceneUtil.GetSceneNode(this.sceneNode).propertyData.SetProperty(key, value, type);
        }

        /// <summary>
        /// Binding also stores the weak reference. With a null node it only logs a warning, and
        /// sceneNode stays unset.
        /// </summary>
        internal SceneNodeDescriptor(SceneNode sceneNode)
        {
            BindSceneNodeEvents(sceneNode);
        }

        /// <summary>
        /// Moves the forwarding to a different node: it unsubscribes from the node currently
        /// referenced, if that node is still alive, and subscribes to the new one, so only the new
        /// node's events are forwarded. Passing the node already bound does nothing, which prevents
        /// a second subscription.
        /// </summary>
        internal virtual void UpdateSceneNode(SceneNode sceneNode)
        {
            var node = SceneUtil.GetSceneNode(this.sceneNode);
            if (node != sceneNode)
            {
                RemoveSceneNodeEvents(node);
                BindSceneNodeEvents(sceneNode);
            }
        }

        /// <summary>
        /// The sender given to subscribers is looked up in the pool by the node's hash code; this
        /// instance is not passed directly.
        /// </summary>
        private void OnSceneNodeLoadFinished(SceneNode sceneNode, bool isSuccess)
        {
            if (SceneNodeLoadFinishedHandler != null)
            {
                SceneNodeLoadFinishedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()), isSuccess);
            }
        }

        private void OnSceneNodeProgressUpdated(SceneNode sceneNode)
        {
            if (SceneNodeProgressUpdatedHandler != null)
            {
                SceneNodeProgressUpdatedHandler(SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(sceneNode.GetHashCode()));
            }
        }

        /// <summary>
        /// Only AC property changes arrive here, because BindSceneNodeEvents subscribes to
        /// ACProperty alone.
        /// </summary>
        private void OnSceneNodePropertyChanged(string propertyName, object value)
        {
            if (SceneNodePropertyChangedHandler != null)
            {
                SceneNodePropertyChangedHandler(propertyName, value);
            }
        }

        private void BindSceneNodeEvents(SceneNode sceneNode)
        {
            if (sceneNode == null)
            {
                // On the first bind sceneNode is still unset, so Guid returns null and the
                // interpolated message shows an empty guid.
                Logger.LogWarning($"SceneNode of SceneNodeDescriptor : {Guid} is null!");
                return;
            }
            // Each bind replaces the reference. Event subscription happens directly on the
            // strongly passed node.
            this.sceneNode = new WeakReference(sceneNode);
            sceneNode.InternalLoadFinished += OnSceneNodeLoadFinished;
            sceneNode.ProgressUpdated += OnSceneNodeProgressUpdated;
            sceneNode.propertyData.ACProperty.InternalPropertyChanged += OnSceneNodePropertyChanged;
        }

        private void RemoveSceneNodeEvents(SceneNode node)
        {
            if (node != null)
            {
                node.InternalLoadFinished -= OnSceneNodeLoadFinished;
                node.ProgressUpdated -= OnSceneNodeProgressUpdated;
                // BindSceneNodeEvents dereferences propertyData.ACProperty without checks; here
                // both are checked before unsubscribing.
                if (node.propertyData != null && node.propertyData.ACProperty != null)
                {
                    node.propertyData.ACProperty.InternalPropertyChanged -= OnSceneNodePropertyChanged;
                }
            }
        }
    }
}
