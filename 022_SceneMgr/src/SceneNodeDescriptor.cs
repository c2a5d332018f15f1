using System.Collections.Generic;
using UnityEngine;

namespace SceneMgr
{
    /// <summary>
    /// the Descriptor of scene node
    /// a static type
    /// include all runtime info of current sceneNode
    /// When the scenes current node is unload,current low 
    /// layer realobject will not eixst any more
    /// so descriptors of scene node is a dynamic import of 
    /// real datas
    /// </summary>
    public class SceneNodeDescriptor 
    {
        /// <summary>
        /// The child list.
        /// </summary>
        //NOT SERIALIZE!
        public List<SceneNodeDescriptor> ChildList
        {
            // Built on each read from the live node tree and not stored, so it is empty once the
            // node can no longer be resolved.
            get
            {
                List<SceneNodeDescriptor> retVal = new List<SceneNodeDescriptor>();
                SceneNode parent = SceneUtil.ScenenodeDescriptor2SceneNode(this);
                if(parent!=null)
                {
                    List<SceneNode> children = parent.Children;
                    foreach(SceneNode child in children)
                    {
                        retVal.Add(SceneUtil.SceneNode2Descriptor(child));
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        ///Parent node.
        /// </summary>
        // NOT SERIALIZE!
        public SceneNodeDescriptor ParentNode
        {
            // Null when the node cannot be resolved or has no parent.
            get
            {
                SceneNode parent = SceneUtil.ScenenodeDescriptor2SceneNode(this);
                if (parent != null)
                {
                    SceneNode realParentNode = parent.Parent;
                    if(realParentNode!=null)
                        return SceneUtil.SceneNode2Descriptor(realParentNode);
                }

                return null;
            }
        }

        /// <summary>
        /// current Sceenode guid
        /// </summary>
        public string GUID
        {
            get;
            private set;
        }

        /// <summary>
        /// the apply resource guid
        /// </summary>
        public string BuildParam
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type of the scene node.
        /// </summary>
        /// <value>
        /// The type of the scene node.
        /// </value>
        public SceneNodeType Type
        {
            get;
            set;
        }

        /// <summary>
        /// the product type
        /// </summary>
        public string RawType
        {
            get;
            set;
        }


        /// <summary>
        /// the products factory instantiate parameter
        /// </summary>
        public string FactoryInstData
        {
            get;
            set;
        }


        /// <summary>
        /// the agent instantiate parameter
        /// </summary> 
        public string ACInstData
        {
            get;
            set;
        }

        /// <summary>
        /// custom property
        /// </summary>
        public string CustomInstData
        {
            get;
            set;
        }

        /// <summary>
        /// the position of current sceneNode
        /// </summary>
        public Vector3 Pos
        {
            get;
            set;
        }

        /// <summary>
        /// The rotation of current sceneNode
        /// </summary>
        public Quaternion Rot
        {
            get;
            set;
        }

        /// <summary>
        /// The scale of current sceneNode
        /// </summary>
        public Vector3 Scale
        {
            get;
            set;
        }

        /// <summary>
        /// the anchower position of current sceneNode
        /// </summary>
        public Vector2 AnchoredPosition
        {
            get;
            set;
        }

        /// <summary>
        /// the state of the current sceneNode ative
        /// </summary>
        public bool ActiveSelf
        {
            get;
            set;
        }

        /// <summary>
        /// topo in an hierachy but not layer depth
        /// </summary>
        public int TopoIndex
        {
            get;
            set;
        }

        public SceneNodeDescriptor(string guid)
        {
            GUID = guid;
        }

        /// <summary>
        /// Refreshes every field except GUID from the live node and its object.
        /// </summary>
        internal void UpdateSceneNode(SceneNode node)
        {
            BuildParam = node.GetFactoryBuildParam();
            Type = node.Type;
            RawType = node.RawType;

            Vector3 pos, rot, scale;
            Vector2 anchorpos;
            bool activeself;
            int topoIndex;
            GetOtherParams(node.RealObject, out pos, out rot, out scale, out activeself, out anchorpos, out topoIndex);
            Pos = pos;
            // The rotation is kept as Euler angles on the way through, so converting back can give
            // a different but equal quaternion.
            Rot = Quaternion.Euler(rot);
            Scale = scale;
            AnchoredPosition = anchorpos;
            ActiveSelf = activeself;
            TopoIndex = topoIndex;
        }

        /// <summary>
        /// When obj is null, the outputs default to zero vectors, inactive, and TopoIndex -1.
        /// </summary>
        private void GetOtherParams(GameObject obj, out Vector3 pos, out Vector3 rot, out Vector3 scale, out bool activeself, out Vector2 anchorpos, out int nTopoIndex)
        {
            Vector3 retPos = Vector3.zero, retRot = Vector3.zero, retScale = Vector3.zero;
            Vector2 anchoredPosition = Vector2.zero;
            bool retActiveself = false;
            int topoIndex = -1;
            if (obj != null)
            {
                retPos = obj.transform.localPosition;
                retRot = obj.transform.localRotation.eulerAngles;
                retScale = obj.transform.localScale;
                RectTransform rectTransform = obj.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    anchoredPosition = rectTransform.anchoredPosition;
                    // Writes back the scale recorded above, so the live RectTransform keeps its scale.
                    rectTransform.transform.localScale = retScale;
                }

                Transform trans = obj.transform;
                Transform parent = trans.parent;

                // Root objects keep TopoIndex -1; only parented objects record a sibling index.
                if (parent != null)
                {
                    topoIndex = trans.GetSiblingIndex();
                }

                retActiveself = obj.activeSelf;
            }

            pos = retPos;
            rot = retRot;
            scale = retScale;
            activeself = retActiveself;
            anchorpos = anchoredPosition;
            nTopoIndex = topoIndex;
        }
    }
}
