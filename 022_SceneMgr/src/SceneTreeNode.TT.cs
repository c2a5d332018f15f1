using CustomTypeInterface;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using ActionSystemShell;

namespace SceneMgr
{
    internal abstract partial class SceneNode
    { 
        /// <summary>
        /// create the sceneNode with its type
        /// </summary>
        /// <param name="type"></param>
        public SceneNode(SceneNodeType type)
        {
            propertyData = new PropertyData(this);
            Guid = System.Guid.NewGuid().ToString();
            Type = type;
            // A placeholder object named with the loading prefix until a real object replaces it;
            // InheritChildren keys off this prefix to keep the loaded name.
            RealObject = new GameObject(LOADINGPREFIX + SceneUtil.SceneNodeType2String(Type));
            // Registers the node here, so creating a node always creates a descriptor.
            SceneNodeDescriptorPool.Instance.AddSceneNodeDescriptor(this);
        }

        /// <summary>
        /// the sceneNode unique guid
        /// </summary>
        public string Guid
        {
            get { return this.guid; }
            set
            {
                // The first assignment from the constructor replaces the initial "", and the pool
                // has no entry yet, so nothing is re-registered.
                string oldValue = this.guid;
                this.guid = value;
                if (!oldValue.Equals(this.guid) && SceneNodeDescriptorPool.Instance.GetSceneNodeDescriptor(GetHashCode()) != null)
                {
                    // A descriptor's GUID is read-only, so a new GUID needs a fresh descriptor
                    // rather than an update.
                    SceneNodeDescriptorPool.Instance.RemoveSceneNodeDescriptor(GetHashCode());
                    SceneNodeDescriptorPool.Instance.AddSceneNodeDescriptor(this);
                }
            }
        }

        /// <summary>
        /// the Agent Propertys
        /// </summary>
        public String InstData
        {
            get
            {
                return propertyData.GetACProperty();
            }

            set
            {
                propertyData.SetACProperty(value);
            }
        }

        /// <summary>
        /// the factory Propertys
        /// </summary>
        public String FactoryInstData
        {
            get
            {
                return propertyData.GetFactoryProperty();
            }

            set
            {
                propertyData.SetFactoryProperty(value);
            }

        }


        public String CustomInstData
        {
            get
            {
                return propertyData.GetCustomProperty();
            }

            set
            {
                propertyData.SetCustomProperty(value);
            }

        }

        /// <summary>
        /// the sceneNode type
        /// </summary>
        public SceneNodeType Type
        {
            get; protected set;
        }

        /// <summary>
        /// the sceneNode rawtype
        /// </summary>
        public string RawType
        {
            get
            {
                if (string.IsNullOrEmpty(rawType))
                {
                    // Falls back to the enum name when no raw type was set.
                    return Type.ToString();
                }
                return rawType;
            }
        }

        /// <summary>
        /// the sceneNode real instantiate object
        /// </summary>
        public GameObject RealObject
        {
            get
            {
                return realObject;
            }

            // Swapping objects moves the transform, children and Lua binding from the old object
            // to the new one, then destroys the old object. The caller must not reuse the old
            // object.
            set
            {
                GameObject preObj = realObject;
                realObject = value;
                if (preObj != null)
                {
                    InheritBasicalComponents(preObj);
                    InheritChildren(preObj);
                    InheritLuaComponent(preObj);

                    
                    // Assumes the old object still carries the tag component added below.
                    preObj.GetComponent<SceneNodeTagComponent>().DestroySafely();
                }
                //Tag SceneNodeTag
                if (realObject.GetComponent<SceneNodeTagComponent>() == null)
                {
                    // The tag links the GameObject back to this node for SceneUtil lookups.
                    realObject.AddComponent<SceneNodeTagComponent>();
                }
                realObject.GetComponent<SceneNodeTagComponent>().SceneNode = this;
            }
        }

        /// <summary>
        /// the sceneNode apply resource guid
        /// </summary>
        public virtual string BuildParam
        {
            get
            {
                return buildParam;
            }
            set
            {
                buildParam = value;
            }
        }


        

        /// <summary>
        /// the factory instantiate arguments
        /// </summary>
        /// <returns></returns>
        public virtual string GetFactoryBuildParam()
        {
            return buildParam;
        }

        /// <summary>
        /// the sceneNode parent
        /// </summary>
        private string parentID = "";

        /// <summary>
        /// the sceneNode child list
        /// </summary>
        private List<string> childrenIDs = new List<string>();

        /// <summary>
        /// the sceneNode unique guid
        /// </summary>
        private string guid = "";

        /// <summary>
        /// the sceneNode rawtype
        /// </summary>
        protected String rawType = "";

        /// <summary>
        /// the sceneNode apply resource guid
        /// </summary>
        protected string buildParam;

        /// <summary>
        /// the sceneNode property data
        /// </summary>
        public PropertyData propertyData;

        /// <summary>
        /// the lua script bound to the sceneNode
        /// </summary>
        public string luaScript;
    }
}
