/*
 * Groups the three property stores of one scene node: agent components, factory and custom. Each
 * store holds a weak reference to that node. SetProperty and GetProperty route to a single store
 * by PropertyType; with Default they try the AC, Factory and Custom stores in that order. The
 * string getters and setters serialize or deserialize each store separately, and the setters
 * ignore empty input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection.Emit;

namespace SceneMgr
{
    struct PropertyTypeData
    {
        public string assetProperty;
        public string acProperty;
        public string factoryProperty;
    }

    class PropertyData
    {
        #region 成员变量
        public ACProperty ACProperty = null;
        public CustomProperty customProperty = null;
        public FactoryProperty factoryProperty = null;
        PropertyTypeData propertyTypeData;
        #endregion

        public PropertyData(SceneNode scenenode)
        {
            ACProperty = new ACProperty();
            // A WeakReference, so the stores do not keep the node alive.
            ACProperty.sceneNode = new WeakReference(scenenode);

            customProperty = new CustomProperty();
            customProperty.sceneNode = new WeakReference(scenenode);

            factoryProperty = new FactoryProperty();
            factoryProperty.sceneNode = new WeakReference(scenenode);

            propertyTypeData = new PropertyTypeData();
        }


        public bool SetProperty(string propertyName, object value,SceneNodeDescriptor.PropertyType type)
        {
            switch (type)
            {
                case SceneNodeDescriptor.PropertyType.AC:
                    return ACProperty.SetSingleProperty(propertyName, value);

                case SceneNodeDescriptor.PropertyType.Factory:
                    return factoryProperty.SetSingleProperty(propertyName, value);

                case SceneNodeDescriptor.PropertyType.Custom:
                    return customProperty.SetSingleProperty(propertyName, value);

                // Stops at the first store that accepts the name. The custom store's base setter
                // always succeeds, so an unknown name ends up stored there and Default returns
                // true.
                case SceneNodeDescriptor.PropertyType.Default:
                    List<Property> propertys = new List<Property>();
                    propertys.Add( ACProperty);
                    propertys.Add(factoryProperty);
                    propertys.Add(customProperty);

                    for (int i = 0; i < propertys.Count; i++)
                    {
                        bool isSuccess = propertys[i].SetSingleProperty(propertyName, value);
                        if (isSuccess == true)
                        {
                            return isSuccess;
                        }
                    }
                    return false;
                default:
                    return false;
            }
        }

        public object GetProperty(string propertyName, SceneNodeDescriptor.PropertyType type)
        {
            switch (type)
            {
                case SceneNodeDescriptor.PropertyType.AC:
                    return ACProperty.GetSingleProertyData(propertyName);

                case SceneNodeDescriptor.PropertyType.Factory:
                    return factoryProperty.GetSingleProertyData(propertyName);

                case SceneNodeDescriptor.PropertyType.Custom:
                    return customProperty.GetSingleProertyData(propertyName);

                case SceneNodeDescriptor.PropertyType.Default:

                    //依次查询各类dirtyproperty里面有没有
                    List<Property> rangeBound = new List<Property>();
                    rangeBound.Add(ACProperty);
                    rangeBound.Add(factoryProperty);
                    rangeBound.Add(customProperty);

                    // A null result, whether the name is missing or its value is null, moves on to
                    // the next store. For the factory store this reads its dirtyProperties, not
                    // the live components.
                    for(int i=0;i<rangeBound.Count;i++)
                    {
                        object parameter = rangeBound[i].GetSingleProertyData(propertyName);
                        if (parameter != null)
                        {
                            return parameter;
                        }
                    }
                    return null;

                default:
                    return null;
            }
        }

        public string GetACProperty()
        {
            return this.ACProperty.Serialization();
        }

        public string GetFactoryProperty()
        {
            return factoryProperty.Serialization();
        }

        public string GetCustomProperty()
        {
            return customProperty.Serialization();
        }

        public void SetACProperty(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            // Goes to ACProperty.Deserialization, which fills the class-grouped list rather than
            // dirtyProperties.
            this.ACProperty.Deserialization(data);

        }

        public void SetCustomProperty(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            customProperty.Deserialization(data);
        }

        public void SetFactoryProperty(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            factoryProperty.Deserialization(data);
        }
    }
}
