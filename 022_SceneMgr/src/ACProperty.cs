/*
 * Exposes the public properties marked with CustomInspectorPropertyAttribute on the components of
 * the agent that belongs to the owning scene node, and saves and restores their values.
 * GetAllAgentProperty builds a two-level map from component type name to property name to a
 * PropertyBase accessor. SetAllProertyData and Serialization rebuild this map before they use it,
 * and name lookups rebuild it after a miss. Saved values arrive in one of two shapes: a flat
 * name-to-value dictionary through InstDataDeserialization, or a class-grouped ACLuaProperty
 * through Deserialization. SetAllProertyData then writes whichever one was loaded into the live
 * components, and the flat dictionary takes priority.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using AgentSystem;

namespace SceneMgr
{
    /// <summary>
    /// Agent组件属性管理类
    /// </summary>
    internal class ACProperty : Property
    {
        #region 变量名
        /// <summary>
        /// The outer key is the short name of the component's runtime type and the inner key is the
        /// property name. GetAllAgentProperty rebuilds the map from scratch, so it is empty
        /// whenever the agent cannot be found.
        /// </summary>
        public Dictionary<string, Dictionary<string, PropertyBase>> dicPropertyBases = new Dictionary<string, Dictionary<string, PropertyBase>>();
        /// <summary>
        /// Class-grouped values: Deserialization fills this for loading, and GetAllPropertyValue
        /// rebuilds it for saving.
        /// </summary>
        public ACLuaProperty ACLuaProperty = new ACLuaProperty();
        #endregion

        #region 公共方法

        /// <summary>
        /// Forwards subscriptions to the private InternalPropertyChangedHandler event.
        /// </summary>
        public event InternalPropertyChangedsEvent InternalPropertyChanged
        {
            add => InternalPropertyChangedHandler += value;
            remove => InternalPropertyChangedHandler -= value;
        }

        /// <summary>
        /// Rebuilds the accessor map and then writes the loaded values into the live components.
        /// When dirtyProperties is not empty it is used and the ACLuaProperty list is ignored.
        /// Every write goes through PropertyBase.SetValue, so a value whose runtime type differs
        /// from the property type is logged and skipped.
        /// </summary>
        public void SetAllProertyData()
        {
            GetAllAgentProperty();
            if (dirtyProperties.Count > 0)
            {
                foreach (KeyValuePair<string, Dictionary<string, PropertyBase>> pb in dicPropertyBases)
                {
                    foreach (KeyValuePair<string, PropertyBase> v in pb.Value)
                    {
                        // Inner keys are property names, so this check and the indexing below use
                        // the same key. A flat name is applied to every component that declares a
                        // property with that name.
                        if (dirtyProperties.ContainsKey(v.Value.ObservedProperty.Name))
                        {
                            v.Value.SetValue(dirtyProperties[v.Key]);
                        }
                    }
                }
            }
            else if (ACLuaProperty.propertyClassList != null && ACLuaProperty.propertyClassList.Count > 0)
            {
                // Entries whose class name or property name is no longer found on the agent are
                // skipped without any message.
                foreach (var v in ACLuaProperty.propertyClassList)
                {
                    if (dicPropertyBases.ContainsKey(v.className))
                    {
                        foreach (var pn in v.propertyList)
                        {
                            if (dicPropertyBases[v.className].ContainsKey(pn.name))
                            {
                                dicPropertyBases[v.className][pn.name].SetValue(pn.value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the flat name-to-value form into dirtyProperties. Null or empty data keeps the
        /// previous contents. Call SetAllProertyData afterwards to apply the values.
        /// </summary>
        public void InstDataDeserialization(string data)
        {
            var serializer = new PropertySerializer();
            if (!string.IsNullOrEmpty(data))
            {
                dirtyProperties = serializer.SerializeStringToObject(data);
            }
        }

        /// <summary>
        /// Loads the class-grouped form into ACLuaProperty instead of dirtyProperties. Null or
        /// empty data keeps the previous list.
        /// </summary>
        public override void Deserialization(string data)
        {
            var serializer = new PropertySerializer();
            if (!string.IsNullOrEmpty(data))
            {
                ACLuaProperty = serializer.SerializeStringToData(data);
            }
        }

        /// <summary>
        /// Takes a snapshot of the current live value of every exposed property. It returns an
        /// empty string when no component of the agent has an exposed property. GetAllPropertyValue
        /// clears dirtyProperties as a side effect, so a later SetAllProertyData applies the
        /// snapshot list instead.
        /// </summary>
        public override string Serialization()
        {
            string jsonStr = "";
            GetAllAgentProperty();
            GetAllPropertyValue();
            // GetAllPropertyValue always assigns a new list, so propertyClassList is not null
            // here.
            if (this.ACLuaProperty.propertyClassList.Count > 0)
            {
                PropertySerializer s = new PropertySerializer();
                jsonStr = s.SerializeDataToString(ACLuaProperty);
            }
            return jsonStr;
        }

        public override object GetSingleProertyData(string propertyName)
        {
            var property = GetPropertyBase(propertyName);
            return property?.GetValue();
        }

        /// <summary>
        /// Accepts either "Property" or "Class.Property", where Class is the short type name of the
        /// component. It tries the cached map first, and on a miss rebuilds the map once and tries
        /// again. Empty segments are dropped, so "Mover..Speed" counts as two parts; three or more
        /// parts return null.
        /// </summary>
        public PropertyBase GetPropertyBase(string name)
        {
            string[] strList = name.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (strList.Length == 1)
            {
                // With a bare name, the first component in dictionary order that declares the
                // property wins. A name shared by two components therefore resolves to only one of
                // them.
                foreach (KeyValuePair<string, Dictionary<string, PropertyBase>> data in dicPropertyBases)
                {
                    if (data.Value.ContainsKey(strList[0]))
                    {
                        return data.Value[strList[0]];
                    }
                }

                GetAllAgentProperty();
                foreach (KeyValuePair<string, Dictionary<string, PropertyBase>> data in dicPropertyBases)
                {
                    if (data.Value.ContainsKey(strList[0]))
                    {
                        return data.Value[strList[0]];
                    }
                }           
            }
            else if (strList.Length == 2)
            {
                if (dicPropertyBases.ContainsKey(strList[0]) && dicPropertyBases[strList[0]].ContainsKey(strList[1]))
                {
                    return dicPropertyBases[strList[0]][strList[1]];
                }
                GetAllAgentProperty();
                if (dicPropertyBases.ContainsKey(strList[0]) && dicPropertyBases[strList[0]].ContainsKey(strList[1]))
                {
                    return dicPropertyBases[strList[0]][strList[1]];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the name resolves to no accessor. A type mismatch inside
        /// SetValue is logged but still returns true.
        /// </summary>
        public override bool SetSingleProperty(string propertyName, object value)
        {
            var property = GetPropertyBase(propertyName);
            if (property != null)
            {
                property.SetValue(value);
                return true;
            }

            return false;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Rebuilds ACLuaProperty from the current map by calling each getter; a property without a
        /// getter is stored as null. Because dirtyProperties is cleared here, loaded flat values do
        /// not survive a serialization.
        /// </summary>
        public void GetAllPropertyValue()
        {
            dirtyProperties.Clear();
            ACLuaProperty = new ACLuaProperty();
            ACLuaProperty.propertyClassList = new List<PropertyClass>();
            foreach (KeyValuePair<string, Dictionary<string, PropertyBase>> data in dicPropertyBases)
            {
                PropertyClass propertyClass = new PropertyClass();
                propertyClass.className = data.Key;
                propertyClass.propertyList = new List<PropertyNode>();
                foreach (KeyValuePair<string, PropertyBase> data2 in data.Value)
                {
                    PropertyNode propertyNode = new PropertyNode();
                    object o = data2.Value.GetValue();
                    propertyNode.name = data2.Key;
                    propertyNode.value = o;
                    propertyClass.propertyList.Add(propertyNode);
                }
                ACLuaProperty.propertyClassList.Add(propertyClass);
            }
        }

        /// <summary>
        /// Clears the map before the manager and agent checks, so when either one is missing the
        /// map is left empty rather than out of date.
        /// </summary>
        public void GetAllAgentProperty()
        {
            SceneNode node = SceneUtil.GetSceneNode(sceneNode);
            dicPropertyBases.Clear();
            if (AgentSystem.AgentSystem.singleton.manager == null)
            {
                return;
            }
            Agent agent = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(node.RealObject);

            if (agent == null)
            {
                return;
            }

            foreach (var com in agent.componentList)
            {
                // event init
                INotifyPropertyChanged changed;
                if ((changed = com.Value as INotifyPropertyChanged) != null)
                {
                    changed.PropertyChanged += ACPropertyChanged;
                }
                // DeclaredOnly limits this to public instance properties declared on the
                // component's own class; inherited properties are not exposed.
                PropertyInfo[] tPropertity = com.Value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

                Type t = com.Value.GetType();
                Dictionary<string, PropertyBase> dicPropertyBase = new Dictionary<string, PropertyBase>();
                foreach (var p in tPropertity)
                {
                    if (Attribute.GetCustomAttribute(p, typeof(CustomInspectorPropertyAttribute)) is CustomInspectorPropertyAttribute)
                    {
                        PropertyBase propertyBase = new PropertyBase();
                        propertyBase.ObservedProperty = p;
                        propertyBase.ObservedInstance = com.Value;
                        dicPropertyBase.Add(p.Name, propertyBase);

                    }
                }
                // Components with no marked property get no entry. Dictionary.Add throws if two
                // components produce the same short type name.
                if (dicPropertyBase.Count > 0)
                {
                    dicPropertyBases.Add(t.Name, dicPropertyBase);
                }

            }

        }

        public void ACPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion

        #region 内部事件定义
        private event InternalPropertyChangedsEvent InternalPropertyChangedHandler;
        #endregion

    }
}
